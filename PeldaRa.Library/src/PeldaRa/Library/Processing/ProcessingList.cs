namespace PeldaRa.Library.Processing
{
}
