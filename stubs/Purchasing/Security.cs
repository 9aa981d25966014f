// Stand-in for Unity IAP's receipt validation types (UnityEngine.Purchasing.Security) that the game names.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
    }

    public class IAPSecurityException : Exception
    {
    }
}
