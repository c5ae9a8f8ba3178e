/*
 * Where files load from: web bundle, local bundle or local path.
 */
using UnityEngine;

public enum UseFilePath
{
	WebBundlePath,
	LocalBundlePath,
	LocalPath
}
