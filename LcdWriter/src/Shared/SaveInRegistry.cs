/*
 * Marks a property, once and without inheritance, with an always-save flag and a default value;
 * the attribute only stores the two.
 */
using System;
using System.ComponentModel;
using Microsoft.Win32;

namespace LcdWriter.Shared
{

	[AttributeUsage(AttributeTargets.Property,AllowMultiple=false,Inherited=false)] 
	public class SaveInRegistry : Attribute
	{
		private bool _alwaysSave;
		private object _defaultValue;

		public bool AlwaysSave { get { return _alwaysSave; } }
		public object DefaultValue { get { return _defaultValue; } }

		public SaveInRegistry(bool AlwaysSave, object DefaultValue)
		{
			_alwaysSave = AlwaysSave;
			_defaultValue = DefaultValue;
		}
	}
}
