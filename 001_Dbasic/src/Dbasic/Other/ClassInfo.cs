/*
 * Groups reflection results for one class: CClassInfo keeps five hashtables for constructors,
 * methods, fields, events and properties, and the two structs pair a MethodInfo or ConstructorInfo
 * with a parameter list that starts empty.
 */
using System;
using System.Collections;
using System.Reflection;


namespace Dbasic.Other
{
	//Reflection
	public class CClassInfo
	{
		/// <summary>
		/// Four of the tables start with capacity 2; htMethods uses the default capacity.
		/// </summary>
		public Hashtable htConstructors = new Hashtable(2);
        public Hashtable htMethods = new Hashtable();
        public Hashtable htFields = new Hashtable(2);
		public Hashtable htEvents = new Hashtable(2);
		public Hashtable htProperties = new Hashtable(2);
		
		public CClassInfo()
		{

		}
	}

	public struct SMethodInfo
	{
		public Type ReturnType;
		public ArrayList alParameters;
		public MethodInfo methodInfo;
		
		public SMethodInfo(Type returnType, MethodInfo m)
		{
			this.alParameters = new ArrayList();
			this.ReturnType = returnType;
			this.methodInfo = m;
		}
	}
	
	public struct SConstructInfo
	{
		public ArrayList alParameters;
		public ConstructorInfo constructInfo;
		
		public SConstructInfo(ConstructorInfo c)
		{
			this.alParameters = new ArrayList();
			this.constructInfo = c;
		}
	}
}
