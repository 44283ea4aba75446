using System;
using UnityEngine;

namespace I2.Loc
{
	/// <summary>
	/// Attribute used on a field to show the terms popup in the inspector --> [TermsPopup]
	/// </summary>
    public class TermsPopup : PropertyAttribute 
	{
		string mFilter;
		/// <summary>
		/// Filter is optional, so plain [TermsPopup] also compiles.
		/// </summary>
		public TermsPopup( string filter="" )			{ Filter = filter; }
        private string Filter { set { mFilter = value; } }
	}
}
