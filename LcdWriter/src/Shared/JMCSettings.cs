/*
 * Holds lists of music, photo and video file extensions, each with the default list from its
 * SaveInRegistry attribute, and passes "JMCSettings" to the BaseSettings constructor.
 */
using System;

namespace LcdWriter.Shared
{
	public class JMCSettings : BaseSettings
	{
		[SaveInRegistry(false, new String[] { ".flac" })]
		public string[] MusicExtensions { get; set; }

		[SaveInRegistry(false, new String[] { ".png", ".nef", ".jpg" })]
		public string[] PhotoExtensions { get; set; }

		[SaveInRegistry(false, new String[] { ".mkv", ".ifo", ".bdmv", ".iso" })]
		public string[] VideoExtensions { get; set; }

		public JMCSettings()
			: base("JMCSettings")
		{

		}
	}
}
