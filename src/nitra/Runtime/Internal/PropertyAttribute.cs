/*
 * Attaches to a property its full name, an index, and whether it is an in and/or out property, all
 * readable through the getters.
 */
using System;

namespace Nitra.Internal
{
    /// <summary>
    /// Allowed on properties only, and at most once on each, by AllowMultiple's default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyAttribute : Attribute
    {
        private readonly string _fullName;
        private readonly int _index;
        private readonly bool _isIn;
        private readonly bool _isOut;

        public PropertyAttribute(string fullName, int index, bool isIn, bool isOut)
        {
            _fullName = fullName;
            _index = index;
            _isIn = isIn;
            _isOut = isOut;
        }

        public string FullName
        {
            get { return _fullName; }
        }

        public int Index
        {
            get { return _index; }
        }

        public bool IsIn
        {
            get { return _isIn; }
        }

        public bool IsOut
        {
            get { return _isOut; }
        }
    }
}
