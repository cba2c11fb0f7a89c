using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// A skin asset. Its unlock state is kept in the PlayerPrefs under its id.
	/// </summary>
	public abstract class SkinData : ScriptableObject
	{
		const string UNLOCKED_KEY_PREFIX = "skin_unlocked_";

		[SerializeField]
		private string _id;

		public string id
		{
			get { return _id; }
		}

		public bool isUnlocked
		{
			get { return PlayerPrefs.GetInt(UNLOCKED_KEY_PREFIX + _id, 0) != 0; }
			internal set { PlayerPrefs.SetInt(UNLOCKED_KEY_PREFIX + _id, value ? 1 : 0); }
		}

		/// <summary>
		/// Shows the skin on the given renderer.
		/// </summary>
		public abstract void Apply(Renderer renderer);
	}
}
