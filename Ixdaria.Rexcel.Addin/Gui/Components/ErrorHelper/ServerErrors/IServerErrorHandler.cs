/*
 * Contract for recognising which server exceptions a handler applies to and extracting their
 * parameter details.
 */
using Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.Model;
using Ixdaria.Rexcel.Common.Error;

namespace Ixdaria.Rexcel.Addin.Gui.Components.ErrorHelper.ServerErrors
{
    public interface IServerErrorHandler
    {
        bool CanHandle(ServerException serverException);

        Parameter GetParameterDetails(ServerException serverException);
    }
}
