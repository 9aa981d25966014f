// The same JSON parser under the name some callers use.
public class URL_JSON : JSON
{
}
