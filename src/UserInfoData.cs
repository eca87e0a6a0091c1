/*
 * Minimal envelope in which status is a string, not an int.
 */
using System;
using UnityEngine;

[Serializable]
public class UserInfoData
{
	public string status;
	public string e_msg;
}
