// Stand-in for Tormera.Core (the maker's shared library, not served): loggers by type and the
// SecureString conversions.
using System;
using System.Runtime.InteropServices;
using System.Security;
using log4net;

namespace Tormera.Core
{
    public static class CoreExtensions
    {
        public static ILog Log(this Type type)
        {
            return LogManager.GetLogger(type);
        }

        public static SecureString ConvertToSecureString(this string value)
        {
            var secure = new SecureString();
            foreach (var c in value)
            {
                secure.AppendChar(c);
            }
            return secure;
        }

        public static string ConvertToUnsecureString(this SecureString value)
        {
            var plain = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(plain);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(plain);
            }
        }
    }
}
