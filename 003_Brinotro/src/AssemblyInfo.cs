#region Using Directives

using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

#endregion

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle ("Brinotro.Windows.Forms")]
[assembly: AssemblyDescription ("")]
[assembly: AssemblyConfiguration ("")]
[assembly: AssemblyCompany ("Brinotro")]
[assembly: AssemblyProduct ("Brinotro.Windows.Forms")]
[assembly: AssemblyCopyright ("Public Domain")]
[assembly: AssemblyTrademark ("")]
[assembly: AssemblyCulture ("")]		

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
[assembly: AssemblyVersion ("1.5.0.285")]

// The following attributes specify the key for the sign of your assembly. See the
// .NET Framework documentation for more information about signing.
[assembly: AssemblyDelaySign (false)]
[assembly: AssemblyKeyFile ("")]
[assembly: AssemblyKeyName ("")]

[assembly: ComVisible ( false )]
[assembly: CLSCompliant ( true )]
