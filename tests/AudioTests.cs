/*
 * Drives the audio components through scenes built in a Play.Scene callback and advanced with
 * Host.Run and Host.Frame, then checks volumes, playing state, object activation and log text.
 * Each test creates its objects inside the callback and stores them in locals declared outside it,
 * because the assertions run after the callback has returned. Host.Run's first argument is the
 * span of level time it advances, taken in steps of the second argument; the log test in
 * EventTests bears this out with its timestamps. Timing assertions are placed just before or just
 * after the moments the components are configured to act.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests
{
	[Fact]
	public void AnAudioFaderFadesTheVolumesOfTheObjectAndItsChildrenToTheTarget()
	{
		GameObject band = null, drum = null;
		Play.Scene(() =>
		{
			band = Play.Sound("Band", 5f);
			drum = Play.Sound("Drum", 5f);
			// Parenting the drum under the band is what lets fadeAllChildren reach it; the last
			// assertion checks the drum's volume as well as the band's.
			drum.transform.parent = band.transform;
			var fader = new GameObject("Fader").AddComponent<at_AudioFader>();
			fader.audioObject = band;
			fader.fadeAllChildren = true;
			fader.targetVolume = 0.2f;
			fader.fadeDelay = 0.5f;
			fader.fadeDuration = 1f;
		});
		// At 1s the fade has run for 0.5s of its 1s duration after the 0.5s delay, so the band is
		// expected to be only part of the way down to 0.2.
		Host.Run(1f, 0.1f);
		Assert.InRange(band.GetComponent<AudioSource>().volume, 0.3f, 0.9f);
		// By 2s both the delay and the duration (1.5s in all) have passed, so both volumes should
		// equal the target to three decimal places.
		Host.Run(1f, 0.1f);
		Assert.Equal(0.2f, band.GetComponent<AudioSource>().volume, 3);
		Assert.Equal(0.2f, drum.GetComponent<AudioSource>().volume, 3);
	}

	[Fact]
	public void AnAudioSeriesPlaysItsStepsOneAfterAnotherAndActivatesTheirObjects()
	{
		GameObject first = null, second = null, door = null, done = null;
		Play.Scene(() =>
		{
			first = Play.Sound("First", 1f);
			second = Play.Sound("Second", 1f);
			door = new GameObject("Door");
			done = new GameObject("Done");
			door.SetActive(false);
			done.SetActive(false);
			var series = new GameObject("Series").AddComponent<at_AudioSeries>();
			series.audioSteps.Add(new at_AudioSeries.Step { audioSequence = new List<GameObject> { first } });
			var silent = new GameObject("Silent");
			// Silent carries an AudioSource with no clip and follows Second in the same step; Done
			// is still expected to come on once the series ends.
			silent.AddComponent<AudioSource>();
			series.audioSteps.Add(new at_AudioSeries.Step { audioSequence = new List<GameObject> { second, silent }, timePadding = 0.5f, activateOnStep = door });
			series.activateOnComplete = done;
		});
		// Half a second in, the first step's clip is playing and Second is held inactive until its
		// step begins.
		Host.Run(0.5f, 0.1f);
		Assert.True(first.GetComponent<AudioSource>().isPlaying);
		Assert.False(second.activeSelf);
		// The next step's padding comes between its first clip and the clip before
		Host.Run(0.9f, 0.1f);
		// At 1.4s the first one-second clip is over and its object is switched off, while the 0.5s
		// padding still holds Second back.
		Assert.False(first.activeSelf);
		Assert.False(second.activeSelf);
		// At 2.0s the padding (1s of clip plus 0.5s) has run out: the step's activateOnStep object
		// is on and Second plays, but Done is not on yet.
		Host.Run(0.6f, 0.1f);
		Assert.True(door.activeSelf);
		Assert.True(second.GetComponent<AudioSource>().isPlaying);
		Assert.False(done.activeSelf);
		// By 3.5s Second, which started at about 1.5s, and the silent entry have both finished, so
		// activateOnComplete fires.
		Host.Run(1.5f, 0.1f);
		Assert.True(done.activeSelf);
	}

	[Fact]
	public void AnAudioSingleReplaysAfterEachLoopGap()
	{
		AudioSource chime = null, bell = null;
		Play.Scene(() =>
		{
			chime = Play.Sound("Chime", 1f).GetComponent<AudioSource>();
			chime.loop = true;
			chime.playOnAwake = false;
			chime.gameObject.AddComponent<at_AudioSingle>().loopDelay = 1f;
			bell = Play.Sound("Bell", 0.5f).GetComponent<AudioSource>();
			bell.loop = true;
			bell.playOnAwake = false;
			bell.gameObject.AddComponent<at_AudioSingle>().maxLoopDelay = 2f;
		});
		// With playOnAwake off, the chime is still expected to be playing at 0.5s.
		Host.Run(0.5f, 0.1f);
		Assert.True(chime.isPlaying);
		// At 1.7s the one-second clip has ended and the 1s loop delay keeps it silent.
		Host.Run(1.2f, 0.1f);
		Assert.False(chime.isPlaying);
		// At 2.5s the delay has elapsed and the chime plays again.
		Host.Run(0.8f, 0.1f);
		Assert.True(chime.isPlaying);

		// With no Loop Delay, Max Loop Delay still keeps a random gap: the bell is silent two frames running
		bool gap = false, wasSilent = false;
		// Runs up to 100 frames of 0.1s and stops as soon as a gap has been seen.
		for (int i = 0; i < 100 && !gap; i++)
		{
			Host.Frame(0.1f);
			// gap compares this frame with the previous one, so wasSilent has to be updated after
			// gap is computed.
			gap = wasSilent && !bell.isPlaying;
			wasSilent = !bell.isPlaying;
		}
		Assert.True(gap);
	}

	[Fact]
	public void AnAudioSingleWithAStartDelayAndPitchPlaysItsWholeClip()
	{
		AudioSource horn = null;
		Play.Scene(() =>
		{
			horn = Play.Sound("Horn", 1f).GetComponent<AudioSource>();
			horn.pitch = 2f;
			var single = horn.gameObject.AddComponent<at_AudioSingle>();
			single.startDelay = 2f;
			single.resetOnTrigger = true;
		});
		// At 1.9s the 2s start delay hasn't run out, so nothing plays.
		Host.Run(1.9f, 0.1f);
		Assert.False(horn.isPlaying);
		Host.Run(0.4f, 0.1f);
		Assert.True(horn.isPlaying);
		// By 2.7s the horn's object is expected to be inactive once its clip has finished.
		Host.Run(0.4f, 0.1f);
		Assert.False(horn.gameObject.activeSelf);

		// Reactivated with no start delay and no play on awake, it plays again
		horn.GetComponent<at_AudioSingle>().startDelay = 0f;
		horn.playOnAwake = false;
		horn.gameObject.SetActive(true);
		Host.Run(0.2f, 0.1f);
		Assert.True(horn.isPlaying);
	}

	[Fact]
	public void MusicTriggersCrossFadeTheMusicManagerToTheirClipsAndFadeOut()
	{
		at_MusicManager music = null;
		GameObject battle = null, silence = null;
		Play.Scene(() =>
		{
			music = new GameObject("Music").AddComponent<at_MusicManager>();
			music.faderSpeed = 0.5f;
			var theme = new GameObject("Theme").AddComponent<at_MusicTrigger>();
			// AudioClip.Create with 60000 samples, one channel and 1000 Hz gives a 60-second clip.
			theme.musicClip = AudioClip.Create("Theme", 60000, 1, 1000, false);
			battle = Play.Inactive("Battle");
			battle.AddComponent<at_MusicTrigger>().musicClip = AudioClip.Create("Battle", 60000, 1, 1000, false);
			silence = Play.Inactive("Silence");
			silence.AddComponent<at_MusicTrigger>();
		});
		// Clips with the same names are registered after the scene is built, and the assertions
		// identify clips by name.
		Host.RegisterResource("Theme", AudioClip.Create("Theme", 60000, 1, 1000, false));
		Host.RegisterResource("Battle", AudioClip.Create("Battle", 60000, 1, 1000, false));
		// Muting before the first run; channel 1 is expected to carry the mute while it plays
		// Theme at full volume.
		music.MuteAudio(true);
		Host.Run(1f, 0.1f);
		// The manager holds several AudioSources: Theme is expected on index 1 and the next
		// cross-fade target on index 0.
		var channels = music.GetComponents<AudioSource>();
		Assert.True(channels[1].mute);
		Assert.Equal(1f, music.fader);
		Assert.Equal("Theme", channels[1].clip.name);
		Assert.Equal(1f, channels[1].volume);

		battle.SetActive(true);
		// With faderSpeed 0.5, channel 0 is expected to be only partly up 0.3s into the
		// cross-fade.
		Host.Run(0.3f, 0.1f);
		Assert.InRange(channels[0].volume, 0.1f, 0.9f);
		Assert.Equal("Battle", channels[0].clip.name);
		// One more second leaves channel 0 at full volume and playing, and channel 1 cleared.
		Host.Run(1f, 0.1f);
		Assert.Equal(1f, channels[0].volume);
		Assert.True(channels[0].isPlaying);
		Assert.Null(channels[1].clip);

		// A trigger with no musicClip fades the music out, so both channels end up stopped with no
		// clip.
		silence.SetActive(true);
		Host.Run(1f, 0.1f);
		Assert.False(channels[0].isPlaying);
		Assert.Null(channels[0].clip);
		Assert.Null(channels[1].clip);
	}

	[Fact]
	public void CaptionsOfTheManagerAndFromATriggerAreDrawnInTurnForTheirDurationsAndNotWhileMuted()
	{
		at_CaptionsManager captions = null;
		Play.Scene(() =>
		{
			captions = new GameObject("Captions").AddComponent<at_CaptionsManager>();
			captions.captions = new[] { new at_CaptionsManager.Caption { captionSpeaker = "Narrator", captionText = "Once", captionDuration = 0.25f } };
			var trigger = new GameObject("Dialogue").AddComponent<at_CaptionsTrigger>();
			trigger.captionsDelay = 0.5f;
			trigger.captions = new[]
			{
				new at_CaptionsManager.Caption { captionSpeaker = "Guide", captionText = "Hello", captionDuration = 1f },
				new at_CaptionsManager.Caption { captionSpeaker = "Host", captionText = "Bye", captionDuration = 1f },
			};
		});
		Host.Run(0.3f, 0.1f);
		// A caption is drawn as speaker, colon, space, text.
		Assert.Contains(Host.Drawn, d => d.text == "Narrator: Once");
		// At 0.6s nothing is drawn: the manager's 0.25s caption is over and the trigger's lines
		// have not begun.
		Host.Run(0.3f, 0.1f);
		Assert.Empty(Host.Drawn);
		Host.Run(0.4f, 0.1f);
		Assert.Contains(Host.Drawn, d => d.text == "Guide: Hello");
		// At 2.4s the first one-second line has given way to the second.
		Host.Run(1.4f, 0.1f);
		Assert.Contains(Host.Drawn, d => d.text == "Host: Bye");
		// Muting hides the current caption within one frame; after unmuting, one more second runs
		// past the end of the last line, so nothing is drawn again.
		captions.Mute(true);
		Host.Frame(0.1f);
		Assert.Empty(Host.Drawn);
		captions.Mute(false);
		Host.Run(1f, 0.1f);
		Assert.Empty(Host.Drawn);
	}

	[Fact]
	public void AMovieTriggerPlaysPausesAndReplaysTheMovieAndItsSound()
	{
		// 10000 samples at 1000 Hz give a 10-second clip for the movie's sound.
		var movie = new MovieTexture { audioClip = AudioClip.Create("Reel", 10000, 1, 1000, false) };
		var actions = new Dictionary<at_MovieTrigger.MovieAction, GameObject>();
		GameObject screen = null;
		Play.Scene(() =>
		{
			screen = new GameObject("Screen");
			// The movie is reached through the main texture of the screen's material.
			screen.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Unlit/Texture")) { mainTexture = movie } };
			foreach (var action in new[] { at_MovieTrigger.MovieAction.Play, at_MovieTrigger.MovieAction.Pause, at_MovieTrigger.MovieAction.Replay })
			{
				var trigger = new GameObject(action.ToString()).AddComponent<at_MovieTrigger>();
				trigger.movieScreen = screen;
				trigger.movieAction = action;
				trigger.gameObject.SetActive(action == at_MovieTrigger.MovieAction.Play);
				actions[action] = trigger.gameObject;
			}
		});
		Host.Run(1f, 0.1f);
		// No AudioSource was added to the screen by the test, yet one is expected after the Play
		// trigger runs, holding the movie's own clip.
		var sound = screen.GetComponent<AudioSource>();
		Assert.True(movie.isPlaying);
		Assert.True(sound.isPlaying);
		Assert.Same(movie.audioClip, sound.clip);

		actions[at_MovieTrigger.MovieAction.Pause].SetActive(true);
		Host.Frame(0.1f);
		Assert.False(movie.isPlaying);
		Assert.False(sound.isPlaying);
		// Played again, the sound goes on from where it was paused
		new GameObject("Resume").AddComponent<at_MovieTrigger>().movieScreen = screen;
		// The sound had played about 1.1s before the pause; resumed from there, the rest of its
		// 10s ends within these 9.5s, whereas a restart would still be playing.
		Host.Run(9.5f, 0.1f);
		Assert.False(sound.isPlaying);

		// Replay starts the movie and its sound again even though the sound had finished.
		actions[at_MovieTrigger.MovieAction.Replay].SetActive(true);
		Host.Frame(0.1f);
		Assert.True(movie.isPlaying);
		Assert.True(sound.isPlaying);
	}

	[Fact]
	public void AudioToolsMissingTheirObjectManagerOrClipReportItAndDisableThemselves()
	{
		at_AudioFader fader = null;
		at_MusicTrigger trigger = null;
		at_AudioSingle single = null;
		at_AudioSeries series = null;
		Play.Scene(() =>
		{
			fader = new GameObject("Fader").AddComponent<at_AudioFader>();
			trigger = new GameObject("Trigger").AddComponent<at_MusicTrigger>();
			single = new GameObject("Single").AddComponent<at_AudioSingle>();
			series = new GameObject("Series").AddComponent<at_AudioSeries>();
			// The null entry in the sequence is the invalid reference the series reports.
			series.audioSteps.Add(new at_AudioSeries.Step { audioSequence = new List<GameObject> { Play.Sound("Blip", 0.2f), null } });
		});
		// The fader, trigger and single report from Start, the series from Update; each ends up
		// disabled.
		Host.Run(0.5f, 0.1f);
		Assert.False(series.enabled);
		Assert.Contains("Error: --- AudioSeries [Update] : Series Step  an Audio Sequence reference is missing or invalid. Aborting.", Host.Log);
		Assert.False(fader.enabled);
		Assert.False(trigger.enabled);
		Assert.False(single.enabled);
		Assert.Contains("Error: --- AudioFader [Start] : Fader Audio Object is missing. Aborting.", Host.Log);
		Assert.Contains("Error: --- MusicTrigger [Start] : Trigger cannot find a valid music manager in scene. Aborting.", Host.Log);
		Assert.Contains("Error: --- AudioSingle [Start] : Single has no Audio Clip set on the Audio Source component. Aborting.", Host.Log);
	}
}
