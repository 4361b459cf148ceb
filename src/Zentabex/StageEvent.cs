/*
 * Map thing that only carries a message string and adds no behaviour.
 */
using UnityEngine;

namespace Zentabex
{
	public class StageEvent : FieldThing
	{
		public string message;

		public StageEvent ()
		{
		}
	}
}
