// Stand-in handlers for the hosts that the other parts call.
using System;
using System.Collections.Specialized;

namespace Stubs.Web
{
    public static partial class Sites
    {
        private static Reply Route2(Uri u, NameValueCollection q, Catalog c)
        {
            return NotFound();
        }
    }
}
