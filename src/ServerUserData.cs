/*
 * Login response envelope. The result pairs a user record with a token, and ServerUserData holds
 * account, company, expiry, pay and profile fields.
 */
using System;
using UnityEngine;

[Serializable]
public class ServerLoginData {
	public string action;
	public string e_msg;
	public string msg;
	public int status;
	/// <summary>
	/// Starts as an empty ServerResultData rather than null.
	/// </summary>
	public ServerResultData result = new ServerResultData();
}

[Serializable]
public class ServerResultData {
	public ServerUserData user;
	public string token;
}

[Serializable]
public class ServerUserData {
	public int companyId;
	public string companyName;
	public int createTime;
	public int expirationTime;
	public int id;
    public string loginName;
    public string password;
    public float pay;
	public string phone;
	public int status;
	public int subordinateExpirationTime;
	public int subordinatePay;
	public string token;
	public string headPhoto;
	public string nickname;
}
