/// <summary>
/// Plain settable data for one trick: id, level, a symbol count, duration, text, two float tuning
/// values and parameter names, with no logic.
/// </summary>
public class DobbleTrickProperty {

	public DobbleTrickProperty()
	{	
	}

    public int id { get; set; }
    public int level { get; set; }
    public int trickSymbolNum { get; set; }
    public float duration { get; set; }
    public string name { get; set; }
    public string description { get; set; }
    public float trickPara { get; set; }
    public float aiTimeMulti { get; set; }
    public string[] parameterNames { get; set; }

	
}
