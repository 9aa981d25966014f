namespace Dobble.WelviNor
{
    // The account service's calls under the service's other name.
    public class WelviNorAPI : PlayRealAPI
    {
    }
}
