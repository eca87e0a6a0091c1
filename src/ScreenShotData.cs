/*
 * Response envelope whose result is a single string.
 */
using System;
using UnityEngine;

[Serializable]
public class ScreenShotData {
	public string action;
	public string e_msg;
	public string msg;
	public string result;
	public int status;
}
