using System.Collections.Generic;

namespace Dobble.Net
{
    public class SetAiPVPDefenseSettingParameter : NetParameter
    {
        public List<string> dobbleIds = new List<string>();
        public List<string> powerIds = new List<string>();
    }
}
