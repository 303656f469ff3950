/*
 * Marks assemblies as beta or nightly builds and answers whether one assembly, or any
 * non-framework assembly in the current AppDomain, carries the mark. A static constructor listens
 * for assembly loads and raises betaAssemblyLoadedEvent, with a null sender, whenever a newly
 * loaded assembly has the attribute.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// AllowMultiple is false, so an assembly carries at most one of these and the checks below see
	/// zero or one instance.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
	public class BetaVersionAttribute : Attribute
	{
		public BetaVersionAttribute(bool a_bNightlyBuild = false)
		{
			isNightlyBuild = a_bNightlyBuild;
		}

		public bool isNightlyBuild { get; private set; }

		/// <summary>
		/// Runs once, when the type is first used, so only assemblies loaded after that point raise
		/// betaAssemblyLoadedEvent.
		/// </summary>
		static BetaVersionAttribute()
		{
			AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;
		}

		private static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
		{
			if (isAssemblyBeta(args.LoadedAssembly) && betaAssemblyLoadedEvent != null)
			{
				betaAssemblyLoadedEvent(null, EventArgs.Empty);
			}
		}

		public static event EventHandler betaAssemblyLoadedEvent;

		public static bool isAssemblyBeta(Assembly a_assembly)
		{
			return a_assembly.GetCustomAttributes(typeof(BetaVersionAttribute), false).Length >= 1;
		}

		public static bool isAssemblyNightlyBuild(Assembly a_assembly)
		{
			return a_assembly.GetCustomAttributes(typeof(BetaVersionAttribute), false).Cast<BetaVersionAttribute>().Any(ba => ba.isNightlyBuild);
		}

		public static bool isBetaAppDomain()
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				// Skips assemblies whose simple name starts with System, mscorlib, Microsoft or
				// netstandard, so only application assemblies decide the answer; a name like
				// "SystemTools" is skipped too.
				if (!assembly.GetName().Name.StartsWith("System") &&
					!assembly.GetName().Name.StartsWith("mscorlib") &&
					!assembly.GetName().Name.StartsWith("Microsoft") &&
					!assembly.GetName().Name.StartsWith("netstandard") &&
				    isAssemblyBeta(assembly))
				{
					return true;
				}
			}
			return false;
		}

		public static bool isNightlyBuildAppDomain()
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!assembly.GetName().Name.StartsWith("System") 
					&& !assembly.GetName().Name.StartsWith("mscorlib") 
					&& !assembly.GetName().Name.StartsWith("Microsoft") 
					&& !assembly.GetName().Name.StartsWith("netstandard") 
					&& isAssemblyNightlyBuild(assembly))
				{
					return true;
				}
			}
			return false;
		}
	}
}
