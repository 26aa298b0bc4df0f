/*
 * Declares the identifier and display name each model exposes.
 */
using System;


namespace CMIOApp.Model {
	public interface IModel {
		#region Public Properties

		Guid Id {get;}
		string Name {get;}

		#endregion Public Properties
	}
}
