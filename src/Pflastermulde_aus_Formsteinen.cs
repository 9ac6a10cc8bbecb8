/*
 * Builds a helper assembly from a text template, loads it by reflection and forwards four
 * parameterless calls to one shared object of the loaded type. The static constructor checks
 * whether the compiled DLL next to this assembly must be regenerated, fills the template
 * placeholders, compiles with CSharpCodeProvider, and then passes the DLL path to
 * InitializeMethods. InitializeMethods caches the method handles and the object in static fields.
 * The instance methods only invoke those cached handles, so every instance of this class drives
 * the same proxy object.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.CSharp;

namespace Subassembly
{
	/// <summary>
	/// Description of Pflastermulde_aus_Formsteinen.
	/// </summary>
	internal class Pflastermulde_aus_Formsteinen
	{
		/// <summary>
		/// One proxy object shared by all instances; the cached MethodInfo fields below are invoked
		/// on it.
		/// </summary>
		private static object _subassemblyProxy;
		private static MethodInfo _DrawMethod;
		private static MethodInfo _GetLogicalNamesMethod;
		private static MethodInfo _GetInputParametersMethod;
		private static MethodInfo _GetOutputParametersMethod;

		static Pflastermulde_aus_Formsteinen()
		{
			_subassemblyProxy = null;
			_DrawMethod = null;
			_GetLogicalNamesMethod = null;
			_GetInputParametersMethod = null;
			_GetOutputParametersMethod = null;

			string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string proxyDllPath = Path.Combine(assemblyDirectory, "f7ed74fbc5724db6943002d3c3228b67_Proxy.dll");
			string applicationDirectory = Path.GetDirectoryName(Application.ExecutablePath);
			string templatePath = Path.Combine(applicationDirectory, "ProxyDllTemplate.tpl");

			bool rebuild = false;
			// A missing DLL forces a build; an existing DLL is rebuilt only when the template is
			// present and newer. For example, a DLL written before the template's last save is
			// regenerated.
			if (!File.Exists(proxyDllPath))
			{
				rebuild = true;
			}
			else
			{
				if (File.Exists(templatePath))
				{
					DateTime proxyTime = File.GetLastWriteTime(proxyDllPath);
					DateTime templateTime = File.GetLastWriteTime(templatePath);
					if (proxyTime < templateTime)
						rebuild = true;
				}
			}

			if (rebuild)
			{
				// On rebuild the template is read unconditionally, so a missing template makes
				// this throw out of the static constructor.
				string template = File.ReadAllText(templatePath);
				string sourceCodes = template.Replace("%SubassemblyClassName_Proxy%", "Pflastermulde_aus_Formsteinen");
				sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "f7ed74fbc5724db6943002d3c3228b67");
				sourceCodes = sourceCodes.Replace("%Version_Proxy%", "10.5.604.0");
				string[] references = new string[] { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };
				// Any stale DLL is removed before compiling to the same path.
				if (File.Exists(proxyDllPath))
					File.Delete(proxyDllPath);
				CompileCodes(sourceCodes, references, proxyDllPath);
			}
			// Runs whether or not a rebuild happened, loading whichever DLL is now at this path.
			InitializeMethods(proxyDllPath);
		}

		private static void InitializeMethods(string dllFile)
		{
			// Any load, lookup or construction failure throws out of the static constructor with its
			// cause, as a failed compile does.
			try
			{
				Assembly proxyAssembly = Assembly.LoadFrom(dllFile);
				Type proxyType = proxyAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Pflastermulde_aus_Formsteinen", true);
				_DrawMethod = proxyType.GetMethod("Draw");
				_GetLogicalNamesMethod = proxyType.GetMethod("GetLogicalNames");
				_GetInputParametersMethod = proxyType.GetMethod("GetInputParameters");
				_GetOutputParametersMethod = proxyType.GetMethod("GetOutputParameters");
				_subassemblyProxy = Activator.CreateInstance(proxyType);
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Failed to load proxy assembly!", ex);
			}
		}

		private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
		{
			// The third argument requests debug information; the fourth line makes the output a
			// library.
			CompilerParameters parameters = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
			parameters.GenerateExecutable = false;
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
			{
				CompilerResults results = provider.CompileAssemblyFromSource(parameters, new string[] { sourceCodes });
				if (results.Errors.HasErrors)
				{
					StringBuilder errors = new StringBuilder();
					foreach (CompilerError error in results.Errors)
						errors.AppendLine(error.ToString());
					// All compiler errors are appended, one per line, after the fixed message.
					throw new ApplicationException("Failed to compile assembly from source!" + errors.ToString());
				}
			}
		}

		/// <summary>
		/// Passes no arguments and discards any return value; the same pattern holds for the three
		/// methods below.
		/// </summary>
		public void Draw()
		{
			_DrawMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetLogicalNames()
		{
			_GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetOutputParameters()
		{
			_GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetInputParameters()
		{
			_GetInputParametersMethod.Invoke(_subassemblyProxy, null);
		}

		public Pflastermulde_aus_Formsteinen()
		{
		}
	}
}
