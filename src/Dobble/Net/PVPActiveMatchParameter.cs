using System.Collections.Generic;

namespace Dobble.Net
{
    public class PVPActiveMatchParameter : NetParameter
    {
        public List<string> deffenderIDList = new List<string>();
    }
}
