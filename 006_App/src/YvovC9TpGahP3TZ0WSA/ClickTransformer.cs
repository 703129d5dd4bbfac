using System;
using ogfF9CT2Js9SIJQ0Zv3;

namespace YvovC9TpGahP3TZ0WSA
{
    /// <summary>Reads a saved item's click data back from the Base64 text it is written as.</summary>
    internal class ClickTransformer
    {
        internal PageClickData jYG7nYuWZXc(string base64Text)
        {
            return new PageClickData(Convert.FromBase64String(base64Text));
        }
    }
}
