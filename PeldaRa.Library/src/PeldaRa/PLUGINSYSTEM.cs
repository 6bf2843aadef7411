using PeldaRa;
using System;

namespace PeldaRa
{
	/// <summary>Enumeration of themes.</summary>
	public enum Themes { Dark, Light }

	/// <summary>Structure for storing navigator item tags</summary>
	public struct NavigatorItemTag
	{
		/// <summary>
		/// As a struct, a tag is copied on assignment, so changing a copy leaves the stored tag
		/// unchanged.
		/// </summary>
		public string Filename;
		public PeldaRa.Document.DocType Type;
		public object Object;
	}
}
