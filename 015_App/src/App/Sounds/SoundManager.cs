/*
 * Plays the application's notification sounds by mapping fixed sound keys to wave files under the
 * application folder, and it exposes and reads back the settings that switch sounds on or off.
 * QueueSound turns a key into a file path and stores it as the single pending sound. A background
 * thread, started on the first queued sound, checks for that path every 100 ms and plays it to the
 * end. PlayFile instead plays a given file at once, sharing the same player and lock.
 * InitializeSoundFiles must run first, because until the player exists both play methods return
 * silently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Threading;

namespace App.Sounds;

public class SoundManager
{
	/// <summary>
	/// Maps each sound key to a relative wave path; an unknown key gives null from the indexer,
	/// which QueueSound treats as no sound.
	/// </summary>
	public static Hashtable SoundFiles = new Hashtable();

	public static bool SoundsEnabled = true;
    public static bool DisableStartEndSounds = false;

	public static bool IntroPending = false;

	/// <summary>
	/// Keeps the playback thread and PlayFile from interleaving Stop, SoundLocation and Play calls
	/// on the shared player.
	/// </summary>
	protected static object syncLock = new object();

	private static Thread playbackThread = null;

	/// <summary>
	/// Holds at most one path, so a second QueueSound before the loop picks up the first simply
	/// replaces it.
	/// </summary>
	private static string pendingSound = null;

	private static SoundPlayer player;

	public const string IntroSound = "sound.intro";
	public const string LostConnectionSound = "sound.lostConnection";
	public const string ConnectionFinishedSound = "sound.connectionFinished";
	public const string ClickSound = "sound.click";
	public const string LockSound = "sound.lock";
	public const string UnlockSound = "sound.unlock";
	public const string OrderSound = "sound.order";
	public const string PositionSound = "sound.position";
	public const string AlertSound = "sound.alert";
	public const string OrderRejectedSound = "sound.orderRejected";
	public const string UpdateSound = "sound.update";
	public const string ModifySound = "sound.modify";
	public const string AlertHighSound = "sound.alertHigh";
	public const string AlertMediumSound = "sound.alertMedium";
	public const string AlertLowSound = "sound.alertLow";

	/// <summary>
	/// Builds a new list on every read, holding the same keys as the constants above.
	/// </summary>
	public static List<string> SoundKeys => new List<string> { "sound.intro", "sound.lostConnection", "sound.connectionFinished", "sound.click", "sound.lock", "sound.unlock", "sound.order", "sound.position", "sound.alert", "sound.orderRejected", "sound.update", "sound.modify", "sound.alertHigh", "sound.alertMedium", "sound.alertLow" };

	public static ICollection SoundOptions
	{
		get
		{
			List<AppPaths.ConnectionField> list = new List<AppPaths.ConnectionField>();
			AppPaths.ConnectionField item = new AppPaths.ConnectionField("property.Enable Sounds", SoundsEnabled, 4, "property.Options")
			{
				IsVisible = true,
				SortIndex = 55
			};
			item.ActiveDependencies.AddRange(SoundKeys);
            if (!global::Localization.Localizer.IsHidden("property.DisableStartEndSounds"))
            {
                item.ActiveDependencies.Add("property.DisableStartEndSounds");
            }
            list.Add(item);
            // The second field is offered only while the localizer does not hide it, which matches
            // ApplyOptions reading it back only in that case.
            if (!global::Localization.Localizer.IsHidden("property.DisableStartEndSounds"))
            {
                item = new AppPaths.ConnectionField("property.DisableStartEndSounds", DisableStartEndSounds, 4, "property.Options")
                {
                    IsVisible = true,
                    SortIndex = 56
                };
                list.Add(item);
            }
			return list;
		}
	}

	public static void InitializeSoundFiles()
	{
		player = new SoundPlayer();
		SoundManager.SoundFiles["sound.intro"] = "sounds\\intro.wav";
		SoundManager.SoundFiles["sound.lostConnection"] = "sounds\\connectionLost.wav";
		SoundManager.SoundFiles["sound.connectionFinished"] = "sounds\\connectionFinished.wav";
		SoundManager.SoundFiles["sound.click"] = "sounds\\click.wav";
		SoundManager.SoundFiles["sound.lock"] = "sounds\\lock.wav";
		SoundManager.SoundFiles["sound.unlock"] = "sounds\\unlock.wav";
		SoundManager.SoundFiles["sound.order"] = "sounds\\order.wav";
		SoundManager.SoundFiles["sound.position"] = "sounds\\position.wav";
		SoundManager.SoundFiles["sound.alert"] = "sounds\\alert.wav";
		SoundManager.SoundFiles["sound.orderRejected"] = "sounds\\reject.wav";
		SoundManager.SoundFiles["sound.update"] = "sounds\\update.wav";
		SoundManager.SoundFiles["sound.modify"] = "sounds\\modify.wav";
		SoundManager.SoundFiles["sound.alertHigh"] = "sounds\\alert_high.wav";
		SoundManager.SoundFiles["sound.alertMedium"] = "sounds\\alert_medium.wav";
		SoundManager.SoundFiles["sound.alertLow"] = "sounds\\alert_low.wav";
	}

	public static void QueueSound(string code)
	{
		if (!SoundManager.SoundsEnabled || SoundManager.player == null)
		{
			return;
		}
		// Only the intro is suppressed by this setting; connectionFinished from PlayStartupSound
		// still plays.
		if (code == "sound.intro" && SoundManager.DisableStartEndSounds)
		{
			return;
		}
		string text = SoundManager.SoundFiles[code] as string;
		// Paths containing "*" are dropped here, whereas PlayFile only strips one leading "*".
		if (string.IsNullOrEmpty(text) || text.Contains("*"))
		{
			return;
		}
		// A relative path such as sounds\click.wav is always resolved against ApplicationFolder,
		// even if it exists relative to the working directory. A rooted path that is missing stays
		// missing after Combine, so the sound is dropped.
		if (!File.Exists(text) || !Path.IsPathRooted(text))
		{
			string text2 = Path.Combine(global::Charting.AppConfig.ApplicationFolder, text);
			if (File.Exists(text2))
			{
				text = text2;
			}
			else
			{
				return;
			}
		}
		SoundManager.pendingSound = text;
		// The thread is started lazily and only once; if StartThread returns null, the next call
		// tries again.
		if (SoundManager.playbackThread == null)
		{
            SoundManager.playbackThread = Core2.ThreadPool2.StartThread(PlaybackLoop, "");
			if (SoundManager.playbackThread != null)
			{
				SoundManager.playbackThread.Name = "Playing sounds";
			}
		}
	}

	public static void PlayStartupSound()
	{
		// IntroPending is one-shot: the first call plays the intro and clears it, and later calls
		// play the connection-finished sound.
		if (SoundManager.IntroPending)
		{
			SoundManager.QueueSound("sound.intro");
			SoundManager.IntroPending = false;
		}
		else
		{
			SoundManager.QueueSound("sound.connectionFinished");
		}
	}

	private static void PlaybackLoop(object obj)
	{
		// Runs for the life of the process, and the outer catch keeps any exception from ending
		// the loop.
		while (true)
		{
			try
			{
				if (!string.IsNullOrEmpty(SoundManager.pendingSound))
				{
					lock (SoundManager.syncLock)
					{
						try
						{
							SoundManager.player.Stop();
							SoundManager.player.SoundLocation = SoundManager.pendingSound;
							// PlaySync blocks while the lock is held, so a concurrent PlayFile
							// waits until this sound finishes.
							SoundManager.player.PlaySync();
						}
						catch
						{
						}
						// Pending is cleared only if it still equals what was played; a path
						// queued during playback survives and plays on a later pass.
						if (SoundManager.pendingSound == SoundManager.player.SoundLocation || SoundManager.player.SoundLocation.Contains("welcome.wav"))
						{
							SoundManager.pendingSound = null;
						}
					}
				}
				Thread.Sleep(100);
			}
			catch
			{
			}
		}
	}

	public static void PlayFile(string path, bool IgnoreSoundon = false)
	{
		// IgnoreSoundon lets a caller play even with sounds disabled, but never before the player
		// is created.
		if ((!IgnoreSoundon && !SoundManager.SoundsEnabled) || SoundManager.player == null)
		{
			return;
		}
		if (path.StartsWith("*"))
		{
			path = path.Remove(0, 1);
		}
		if (!File.Exists(path))
		{
			string text = Path.Combine(global::Charting.AppConfig.ApplicationFolder, path);
			if (File.Exists(text))
			{
				path = text;
			}
			else
			{
				return;
			}
		}
		try
		{
			lock (SoundManager.syncLock)
			{
				SoundManager.player.Stop();
				SoundManager.player.SoundLocation = path;
				// Play returns immediately, and the Stop before it cuts off any sound already
				// playing.
				SoundManager.player.Play();
			}
		}
		catch (InvalidOperationException e)
		{
			com.TalnoNor.Trading.util.Utils.LogException(e);
			// Only InvalidOperationException also shows the user a message box; other exceptions
			// are just logged.
			OrderEntry2.AdvancedMessageBox.ShowWithFocus(global::Charting.Localization2.Translate("Properties.soundManager.SoundFileError.Message"), global::Charting.Localization2.Translate("Properties.soundManager.SoundFileError.Caption"));
		}
		catch (Exception e2)
		{
			com.TalnoNor.Trading.util.Utils.LogException(e2);
		}
	}

	internal static void ApplyOptions(ArrayList properties)
	{
        // Keeps the current value when the property is absent; in contrast, DisableStartEndSounds
        // falls back to true.
        SoundsEnabled = (bool)AppPaths.ConnectionField.GetValue(properties, "property.Enable Sounds", SoundManager.SoundsEnabled);
        if (!global::Localization.Localizer.IsHidden("property.DisableStartEndSounds"))
        {
            SoundManager.DisableStartEndSounds = (bool)AppPaths.ConnectionField.GetValue(properties, "property.DisableStartEndSounds", true);
        }
    }
}
