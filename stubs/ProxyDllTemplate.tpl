// Stands in for the CAD host's proxy template: each entry point prints its call instead of drawing the subassembly.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
	public class %SubassemblyClassName_Proxy%
	{
		private static void Print(string method)
		{
			Console.WriteLine("%SubassemblyClassName_Proxy%." + method + " %XamlFileName_Proxy% %Version_Proxy%");
		}

		public void Draw() { Print("Draw"); }
		public void GetLogicalNames() { Print("GetLogicalNames"); }
		public void GetInputParameters() { Print("GetInputParameters"); }
		public void GetOutputParameters() { Print("GetOutputParameters"); }
	}
}
