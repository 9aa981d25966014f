using System.Collections.Generic;

namespace Dobble.Net
{
    public class SendUpdateEquipedParameter : NetParameter
    {
        public List<Tuple<string, int>> equipedDobbleList = new List<Tuple<string, int>>();
        public List<Tuple<string, int>> equipedPowerList = new List<Tuple<string, int>>();
    }
}
