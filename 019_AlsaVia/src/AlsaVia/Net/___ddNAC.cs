namespace AlsaVia.Net
{
}
