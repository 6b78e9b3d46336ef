using System.Collections.Generic;
using UnityEngine;
using BelroLix.Domain;
using Scripts;

namespace UI.Models{
	/// <summary>
	/// The view updates the screen based off of what is found in this class.
	/// </summary>
	public class MainHeroMenuModel : MenuModel {
		public MainHeroMenuModel (DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData) : base(dCont, updateEvents, persistentData) {}

		private List<SkillModel> m_SkillModelList
		{
			get {return m_DataContainer.skillModelList;}
		}

		public delegate void OnRewind();
		/// <summary>
		/// Assigning with = replaces any earlier handler, while += keeps both.
		/// </summary>
		public OnRewind onRewind;

		/// <summary>
		/// Rewinds the hero by raising the rewind callback, if one is set.
		/// No checks whether data to rewind
		/// </summary>
		public void Rewind() {
			// With no handler registered the request is silently dropped; invoking a null delegate
			// would throw.
			if (onRewind != null) {
				onRewind();
			}
		}
	}
}
