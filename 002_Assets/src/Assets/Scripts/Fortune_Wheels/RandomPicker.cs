using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Picks an element at random.
	/// </summary>
	public static class RandomPicker
	{
		public static T Pick<T>(IList<T> items)
		{
			return items[Random.Range(0, items.Count)];
		}
	}
}
