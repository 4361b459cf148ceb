/*
 * Display languages, numbered implicitly from 0 with english first.
 */
using UnityEngine;

namespace Zentabex
{
	public enum LanguageType
	{
		english,
		korean,
		japanese,
		chinese,
	}
}
