/*
 * A second language list, in which English is 0 and Chinese 1.
 */
using UnityEngine;

internal enum LanguageType
{
	English,
	Chinese
}
