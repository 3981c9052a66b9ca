using System.Collections.Concurrent;

namespace FENLEVEL.VC.Common.Data
{
}
