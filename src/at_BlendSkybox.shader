// Blends one six-sided skybox (the S textures) into another (the E textures) by _Blend: 0 shows
// the first, 1 the second. Used by at_RenderTrigger.
Shader "Utility/Shader/at_BlendSkybox" {
	Properties {
		_Blend ("Blend", Range(0, 1)) = 0
		_TexSF ("Start Front", 2D) = "white" {}
		_TexSB ("Start Back", 2D) = "white" {}
		_TexSL ("Start Left", 2D) = "white" {}
		_TexSR ("Start Right", 2D) = "white" {}
		_TexSU ("Start Up", 2D) = "white" {}
		_TexSD ("Start Down", 2D) = "white" {}
		_TexEF ("End Front", 2D) = "white" {}
		_TexEB ("End Back", 2D) = "white" {}
		_TexEL ("End Left", 2D) = "white" {}
		_TexER ("End Right", 2D) = "white" {}
		_TexEU ("End Up", 2D) = "white" {}
		_TexED ("End Down", 2D) = "white" {}
	}

	SubShader {
		Tags { "Queue"="Background" "RenderType"="Background" "PreviewType"="Skybox" }
		Cull Off ZWrite Off

		CGINCLUDE
		#include "UnityCG.cginc"

		float _Blend;

		struct appdata { float4 vertex : POSITION; float2 uv : TEXCOORD0; };
		struct v2f { float4 pos : SV_POSITION; float2 uv : TEXCOORD0; };

		v2f vert (appdata v) {
			v2f o;
			o.pos = UnityObjectToClipPos(v.vertex);
			o.uv = v.uv;
			return o;
		}

		half4 face (sampler2D start, sampler2D end, float2 uv) {
			return lerp(tex2D(start, uv), tex2D(end, uv), _Blend);
		}
		ENDCG

		Pass {
			CGPROGRAM
			#pragma vertex vert
			#pragma fragment frag
			sampler2D _TexSF, _TexEF;
			half4 frag (v2f i) : SV_Target { return face(_TexSF, _TexEF, i.uv); }
			ENDCG
		}
		Pass {
			CGPROGRAM
			#pragma vertex vert
			#pragma fragment frag
			sampler2D _TexSB, _TexEB;
			half4 frag (v2f i) : SV_Target { return face(_TexSB, _TexEB, i.uv); }
			ENDCG
		}
		Pass {
			CGPROGRAM
			#pragma vertex vert
			#pragma fragment frag
			sampler2D _TexSL, _TexEL;
			half4 frag (v2f i) : SV_Target { return face(_TexSL, _TexEL, i.uv); }
			ENDCG
		}
		Pass {
			CGPROGRAM
			#pragma vertex vert
			#pragma fragment frag
			sampler2D _TexSR, _TexER;
			half4 frag (v2f i) : SV_Target { return face(_TexSR, _TexER, i.uv); }
			ENDCG
		}
		Pass {
			CGPROGRAM
			#pragma vertex vert
			#pragma fragment frag
			sampler2D _TexSU, _TexEU;
			half4 frag (v2f i) : SV_Target { return face(_TexSU, _TexEU, i.uv); }
			ENDCG
		}
		Pass {
			CGPROGRAM
			#pragma vertex vert
			#pragma fragment frag
			sampler2D _TexSD, _TexED;
			half4 frag (v2f i) : SV_Target { return face(_TexSD, _TexED, i.uv); }
			ENDCG
		}
	}
	Fallback Off
}
