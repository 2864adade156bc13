using System;
using System.Reflection;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
	/// <summary>
	/// Describes the location of a type.
	/// </summary>
    sealed internal class TypeLocation
    {
		private Type type;

		private string typeName;
		private string assemblyName;

		///<summary>
		/// Assembly qualified type name of this TypeLocation.
		///</summary>
		public string TypeName
		{
			get { return this.typeName; }
		}

		///<summary>
		/// Assembly fully qualified (versioned etc.) name of the assembly containing this TypeLocation.
		///</summary>
		public string AssemblyName
		{
            get
            {
                return this.assemblyName;
            }
		}

		///<summary>
		/// Type of the TypeLocation instance.
		///</summary>
		public Type Type
		{
            get
            {
                // The type is resolved on first access and then cached, so the name-only
                // constructor never loads the assembly. If Assembly.GetType finds no such type it
                // returns null, and the lookup is tried again on the next access.
                if (this.type == null)
                {
                    Assembly assembly = AssemblyUtil.Load(assemblyName);
                    // typeName must be the namespace-qualified name without the assembly part, the
                    // same form Type.FullName gives.
                    this.type = assembly.GetType(typeName);
				}
                return this.type;
            }
		}

		///<summary>
		/// Constructor that attempts to find and load the assembly of the type specified by the
		/// name of the type, and the name of the assembly where this name can be mapped to.
		///</summary>
		///<param name="theClassName">
		/// The name of the class, e.g. Zentevik.MR.UIBB.UIBBPanel.
		///</param>
		///<param name="theAssemblyName"></param>
		///<exception cref="SystemException">
		/// Anything that goes wrong.
		///</exception>
		public TypeLocation(string theClassName, string theAssemblyName)
		{
			this.typeName = theClassName;
			this.assemblyName = theAssemblyName;
		}

		///<summary>
		/// Constructor that derives type name and assembly name from a (loadedd) type.
		///</summary>
		///<param name="theType">
		/// The type to use to init this type location.
		///</param>
		public TypeLocation(Type theType)
		{
			// Setting type first means this instance never has to load the assembly by name.
			this.type = theType;
			this.typeName = this.type.FullName;
			this.assemblyName = this.type.Assembly.FullName;
		}

		///<summary>
		/// Returns the type of the TypeLocation instance (same as Type property).
		///</summary>
		///<returns>
		/// The type of the TypeLocation instance.
		///</returns>
		public Type GetType()
		{
            return this.Type;
		}

		/// <summary>
		/// Creates an instance of the type described in the <see cref="TypeLocation"/> using the default constructor.
		/// </summary>
		/// <returns>
		/// A new instance of the type.
		/// </returns>
		public object CreateInstance()
		{
			// This needs a public parameterless constructor and throws if Type cannot be resolved.
			return Activator.CreateInstance(Type);
		}
    }
}
