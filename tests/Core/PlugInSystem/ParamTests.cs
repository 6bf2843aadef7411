using PeldaRa.Library.PlugInSystem.Parameters;
using Xunit;

namespace PeldaRa.Tests.Core.PlugInSystem
{
    /// <summary>
    /// The post-processing parameters as the plug-ins declare them.
    /// </summary>
    public class ParamTests
    {
        [Fact]
        public void DocumentParameterWithoutDefaultIsDeclared()
        {
            // 051's NormalizeByFile.Processing declares its reference documents so; its registration
            // (the third of nine in 051's Registration.main) ends here if this throws.
            Param param = new Param("DocumentReference", ParamTypes.ppDocument, null);
            Assert.Null(param.Value);
        }
    }
}
