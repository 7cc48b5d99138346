/*
 * Exposes static calls for login, reauthorization, logout, session queries and graph requests,
 * with HttpMethod naming the request verb.
 */
using System;

namespace PelroLia.MetroSocial
{
  public enum HttpMethod
  {
    Get,
    Post,
    Delete
  }

  public class FacebookPlugin
  {
    public static string DebugAccessToken()
    {
      return string.Empty;
    }

    public static void Init()
    {
    }

    public static void Login(Action<Exception> callback)
    {
    }

    public static void LoginWithPermissions(string[] permissions, Action<Exception> callback)
    {
    }

    /// <summary>
    /// These overloads take the permissions as one string instead of an array.
    /// </summary>
    public static void LoginWithPermissions(string permissions, Action<Exception> callback)
    {
    }

    public static void ReauthorizeWithPermissions(string[] permissions, Action<Exception> callback)
    {
    }

    public static void ReauthorizeWithPermissions(string permissions, Action<Exception> callback)
    {
    }

    public static void Logout()
    {
    }

    /// <summary>
    /// Returns false on every call.
    /// </summary>
    public static bool IsSessionValid()
    {
      return false;
    }

    public static string GetAccessToken()
    {
      return string.Empty;
    }

    /// <summary>
    /// Builds a new empty list on each call, so a caller that changes the returned list does not
    /// affect later results.
    /// </summary>
    public static System.Collections.Generic.List<string> GetSessionPermissions()
    {
      return new System.Collections.Generic.List<string>();
    }

    public static void GraphRequest(HttpMethod httpMethod, string path, System.Collections.Generic.Dictionary<string, object> parameters, Action<object, Exception> completionHandler)
    {
    }
  }

}
