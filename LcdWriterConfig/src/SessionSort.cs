using System;

namespace LcdWriterConfig
{
    /// <summary>
    /// Used to sort plugins
    /// </summary>
    public class SessionSort: IComparable
    {
        string displayValue;
        int priority;
        string sessionName;
        /// <summary>
        /// Name used to identify the plugin
        /// </summary>
        public string SessionName
        {
            get { return sessionName; }
            set { sessionName = value; }
        }
        /// <summary>
        /// Plugin name
        /// </summary>
        public string DisplayValue
        {
            get { return displayValue; }
            set { displayValue = value; }
        }
        /// <summary>
        /// Priority of the plugin
        /// </summary>
        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }
        /// <summary>
        /// Creates a new SessionSort object
        /// </summary>
        public SessionSort(string SessionName, string DisplayValue, int Priority)
        {
            this.SessionName=SessionName;
            this.Priority = Priority;
            this.DisplayValue = DisplayValue;
        }
        /// <summary>
        /// Returns the name used to identify the plugin
        /// </summary>
        public override string ToString()
        {
            return SessionName;
        }
        /// <summary>
        /// Sort the plugins by priority
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is SessionSort)
            {
                SessionSort sss = (SessionSort)obj;
                if (sss != null)
                    return sss.Priority.CompareTo(this.Priority);
                return 0;

            }
            else throw new ArgumentException("object is not a SessionSort");
        }
    }
}
