/*
 * Pairs a stream with a content type and file name; disposing the wrapper disposes the stream it
 * holds.
 */
using System;
using System.IO;

namespace PelroLia.MetroSocial
{
  public class FacebookMediaStream : IDisposable
  {
    public string ContentType { get; set; }

    public string FileName { get; set; }

    private Stream _value;

    public FacebookMediaStream SetValue(Stream value)
    {
      _value = value;
      return this;
    }

    public Stream GetValue()
    {
      return _value;
    }

    #region IDisposable implementation

    /// <summary>
    /// Does nothing when no stream has been set.
    /// </summary>
    public void Dispose()
    {
      var stream = GetValue();
      if (stream != null)
      {
        stream.Dispose();
      }
    }

    #endregion
  }
}
