/*
 * Maps string keys to session definitions; the typed indexer returns null for a missing key, while
 * Add throws on a duplicate. Keys are registry key names, so they match regardless of case, as
 * registry names do (Mono's registry hands them back in lower case).
 */
using System;
using System.Collections;

namespace LcdWriter.Shared
{
	public class SessionDefinitionCollection:Hashtable
	{
		public SessionDefinitionCollection() : base(StringComparer.OrdinalIgnoreCase)
		{
		}
		public void Add(string Key, SessionDefinition session)
		{
			base.Add(Key,session);
		}
		public void Remove(string Key)
		{
			base.Remove(Key);
		}
		new public SessionDefinition this[string Key]
		{
			get {return (SessionDefinition)base[Key];}
			set {base[Key]=value; }
		}
	}
}
