/*
 * Declares turning a BuCo model into script text for a stated protocol version.
 */
using ZalnoTo.DomainModel;

namespace ZalnoTo
{
    public interface IScriptGenerator
    {
        string GenerateScript(BuCo buco, int protocolVersion);
    }
}
