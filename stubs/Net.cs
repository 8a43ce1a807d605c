// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net (Xbox network sessions), which MonoGame does
// not have. The game only declares a session and reads its local gamers; nothing creates one here.
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSession
    {
        public List<LocalNetworkGamer> LocalGamers = new List<LocalNetworkGamer>();
    }

    public class LocalNetworkGamer
    {
        public SignedInGamer SignedInGamer;
    }
}
