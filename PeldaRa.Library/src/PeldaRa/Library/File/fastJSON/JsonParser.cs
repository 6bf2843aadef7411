using System.IO;

namespace PeldaRa.Library.File.fastJSON
{
}
