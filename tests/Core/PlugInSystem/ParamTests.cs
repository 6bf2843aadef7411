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
            // Project.Postprocessing's NormalizeByFile.Processing declares its reference documents so; its registration
            // (the third of nine in its Registration.main) ends here if this throws.
            Param param = new Param("DocumentReference", ParamTypes.ppDocument, null);
            Assert.Null(param.Value);
        }
    }
}
