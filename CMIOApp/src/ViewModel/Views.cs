/*
 * Lists the selectable views, each with an explicit integer value.
 */
using System;
using System.CodeDom;


namespace CMIOApp.ViewModel {
	public enum Views: int {
		#region Enum Members

		General = 0,
		Configuration = 1,
		Setup = 2,
		Records = 3,
		Graphing = 4,
		Terminal = 5

		#endregion Enum Members
	}
}
