/*
 * Holds an access token with its issue and expiry times, granted permissions, account id, app id
 * and a state string, and renders them as labeled lines.
 */
using System.Collections.Generic;
using System;
using System.Text;

namespace PelroLia.MetroSocial
{
  public class AccessTokenData
  {
    public string AccessToken { get; set; }
    public DateTime Expires { get; set; }
    public DateTime Issued { get; set; }
    public List<string> CurrentPermissions { get; set; }
    public string FacebookId { get; set; }
    public string AppId;

    public string State { get; set; }

    /// <summary>
    /// Sets every member except AppId and State to an empty value or DateTime.MinValue, so a new
    /// instance has a non-null CurrentPermissions list for ToString to join.
    /// </summary>
    public AccessTokenData()
    {
      AccessToken = string.Empty;
      CurrentPermissions = new List<string>();
      Expires = DateTime.MinValue;
      FacebookId = string.Empty;
      Issued = DateTime.MinValue;
    }

    /// <summary>
    /// Declared with new, so it hides object.ToString rather than overriding it: a call through an
    /// object reference still returns the default text.
    /// </summary>
    public new string ToString()
    {
      var sb = new StringBuilder();
      sb.AppendLine("AppId : " + AppId);
      sb.AppendLine("AccessToken : " + AccessToken);
      sb.AppendLine("Expires : " + Expires);
      sb.AppendLine("Issued : " + Issued);
      sb.AppendLine("FacebookId : " + FacebookId);
      sb.AppendLine("CurrentPermissions : " + string.Join(",", CurrentPermissions.ToArray()));
      sb.AppendLine("State : " + State);

      return sb.ToString();
    }
  }
}
