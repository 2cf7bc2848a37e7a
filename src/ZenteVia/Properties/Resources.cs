namespace ZenteVia.Properties
{
    internal class Resources
    {
    }
}
