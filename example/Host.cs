// Stands in for the CAD host: loads the subassembly by its class name and calls its entry points in the host's order.
using System;

namespace Host
{
	internal class Host
	{
		private static void Main()
		{
			Type subassemblyType = Type.GetType("Subassembly.Pflastermulde_aus_Formsteinen, Pflastermulde_aus_Formsteinen", true);
			object subassembly = Activator.CreateInstance(subassemblyType);
			foreach (string method in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
				subassemblyType.GetMethod(method).Invoke(subassembly, null);
		}
	}
}
