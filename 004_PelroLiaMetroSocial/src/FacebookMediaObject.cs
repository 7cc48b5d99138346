/*
 * Pairs a byte array with a content type and file name; SetValue returns the instance so calls can
 * chain.
 */
namespace PelroLia.MetroSocial
{
  public class FacebookMediaObject
  {
    public string ContentType { get; set; }

    public string FileName { get; set; }

    private byte[] _value;

    public FacebookMediaObject SetValue(byte[] value)
    {
      _value = value;
      return this;
    }

    public byte[] GetValue()
    {
      return _value;
    }
  }
}
