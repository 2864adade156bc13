using Zentevik.EvvaVex.Public.Exceptions.Miscellaneous;
using Zentevik.EvvaVex.Public.Types.Extension.PrivateBase.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream.Csv
{
}
