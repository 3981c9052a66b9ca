/*
 * Marks a type or property whose value is left out when objects are written to the debug log.
 */
using System;

namespace FENLEVEL.VC.Common.Debugging
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Field)]
	public class DebugLogExcludeAttribute : Attribute
	{
	}
}
