namespace LcdWriter.Shared
{
	public class SessionDefinition
	{
		private string sessionName;
		private int priority;
		private string displayValue;

		#region SessionDefinition Properties
		/// <summary>
		/// Gets or sets the name of the session.
		/// </summary>
		/// <value>The name of the session.</value>
		public string SessionName
		{
			get { return sessionName; }
			set { sessionName = value; }
		}

		/// <summary>
		/// Gets or sets the priority.
		/// </summary>
		/// <value>The priority.</value>
		public int Priority
		{
			get { return priority; }
			set { priority = value; }
		}

		/// <summary>
		/// Gets or sets the display value.
		/// </summary>
		/// <value>The display value.</value>
		public string DisplayValue
		{
			get { return displayValue; }
			set { displayValue = value; }
		}
		#endregion

		public SessionDefinition(string SessionName, int Priority, string DisplayValue)
		{
			this.SessionName = SessionName;
			this.Priority = Priority;
			this.DisplayValue = DisplayValue;
		}
	}
}
