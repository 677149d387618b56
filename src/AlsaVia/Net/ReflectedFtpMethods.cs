/*
 * Caches MethodInfo objects for the parameterless GetResponse and GetRequestStream methods of
 * FtpWebRequest, looked up once through reflection when the class is initialized.
 */
using System.Net;
using System.Reflection;

namespace AlsaVia.Net;

internal sealed class ReflectedFtpMethods
{
  public static readonly MethodInfo GetResponseMethod = typeof (FtpWebRequest).GetMethod("GetResponse", new System.Type[0]);
  public static readonly MethodInfo GetRequestStreamMethod = typeof (FtpWebRequest).GetMethod("GetRequestStream", new System.Type[0]);

  private ReflectedFtpMethods()
  {
  }
}
