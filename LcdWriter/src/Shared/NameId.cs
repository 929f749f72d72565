/*
 * Pairs an integer id with a name and returns the name from ToString, so list controls display the
 * name.
 */
using System;

namespace LcdWriter.Shared
{
    public class NameId
    {
        public System.Int32 Id;
        public String Name;
        public NameId(Int32 id, string name)
        {
            Id = id;
            Name = name;
        }
        public override string ToString()
        {
            return Name;
        }

    }
}
