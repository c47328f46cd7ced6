/*
 * Exposes arbitrary .NET classes to the script through reflection. AddObject or ShortAdd registers
 * a script name in CRunner.htControls with an SWrapObject that holds class metadata and a null
 * instance. Property then resolves the word after the dot against the class's fields, methods,
 * properties and constructors, converting script values to CLR arguments with OutputValue and CLR
 * results back to script strings with InputValue. A constructor call must come before any other
 * member access, because it creates the instance, records it in htObjectsNames for reverse lookup
 * and wires events to subs named name_event.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;
using System.Data;
using System.IO;
using Dbasic.Other;

namespace Dbasic.Controls
{
	/// <summary>
	/// Summary description for CObject.
	/// </summary>
	public class CObject:CControls
	{
		/// <summary>
		/// Maps each constructed instance back to the script name that owns it, so event handlers
		/// can build the name_event sub key; created on the first constructor call.
		/// </summary>
		public Hashtable htObjectsNames;
		public CObject(CRunner CRunner):base(CRunner)
		{
			// Created once so HandleEvents can pass the same delegate to Control.Invoke when an
			// event arrives on another thread.
			mainThreadHandler = new System.EventHandler(HandleEventsOnMainThread);
		}

		/// <summary>
		/// Lookup order is fields, methods, properties, constructors, then the dispose keyword, so
		/// a name present in several tables resolves to the first match. Reads and calls return the
		/// value as a string; assignments return only the advanced place.
		/// </summary>
		protected override MethodReturn Property(string name,Place place,bool assign,ref Locals locals)
		{
			SWrapObject swo = (SWrapObject) ((WrapControl) CRunner.htControls[name]).control;
			object o = swo.Object;
			CClassInfo ci = swo.ClassInfo;

			place.WordI++;
			RunReturn rr;
			string action = CRunner.nextWord(true,ref place).Value;
			// While the instance is null, any word not starting with "new" raises a script error
			// at this line.
			if(o==null && !action.StartsWith("new"))
			{
				CRunner.ThrowError("Object must first be created using New method.",place.LineI);
			}

			if(ci.htFields.Contains(action))
			{
				FieldInfo fi = (FieldInfo) ci.htFields[action];
				if(assign)
				{
					// Skips the assignment sign so the right-hand expression is evaluated next.
					place.WordI++;
					fi.SetValue(o,OutputValue(fi.FieldType,ref place,out rr,ref locals));
					place = rr.place;
					
					return new MethodReturn(place);
				}
				else
				{
					string v = InputValue(fi.GetValue(o));
					return new MethodReturn(place,v,0);				
				}

			}
			else if(ci.htMethods.Contains(action))
			{
				SMethodInfo smi = (SMethodInfo) ci.htMethods[action];
				MethodInfo mi = smi.methodInfo;
				object[] param = null;
				// Each argument is one expression followed by one skipped separator word; for two
				// parameters this reads expr, skips, reads expr, skips.
				if(smi.alParameters.Count>0)
				{
					place.WordI++;
					param = new object[smi.alParameters.Count];
					for(int i=0;i<smi.alParameters.Count;i++)
					{
						Type t = (Type) smi.alParameters[i];
						param[i] = OutputValue(t,ref place,out rr,ref locals);
						place = rr.place;
						place.WordI++;
					}
				}
				// A null argument array suits parameterless members; a void or null result becomes
				// an empty string below.
				object ret = mi.Invoke(o,param);
				string r;
				if(ret != null)
				{
					r = InputValue(ret);
				}
				else
				{
					r = "";
				}				
				return new MethodReturn(place,r,0);
				
			}
			else if(ci.htProperties.Contains(action))
			{
				PropertyInfo pi = (PropertyInfo) ci.htProperties[action];
				if(assign)
				{
					place.WordI++;
					pi.SetValue(o,OutputValue(pi.PropertyType,ref place,out rr,ref locals),null);
					place = rr.place;
					
					return new MethodReturn(place);
				}
				else
				{
					string v = InputValue(pi.GetValue(o,null));
					return new MethodReturn(place,v,0);				
				}
			}
			else if(ci.htConstructors.Contains(action))
			{
				SConstructInfo coi = (SConstructInfo) ci.htConstructors[action];
				ConstructorInfo consi = coi.constructInfo;
				object[] param = null;
				if(coi.alParameters.Count>0)
				{
					place.WordI++;
					param = new object[coi.alParameters.Count];
					for(int i=0;i<coi.alParameters.Count;i++)
					{
						Type t = (Type) coi.alParameters[i];
						param[i] = OutputValue(t,ref place,out rr,ref locals);
						place = rr.place;
						place.WordI++;
					}
				}
				o = consi.Invoke(param);
				// The updated wrapper is stored back under the same name so later member accesses
				// see the new instance.
				swo.Object=o;
				WrapControl wc = (WrapControl)CRunner.htControls[name];
				wc.control = swo;
				CRunner.htControls[name] = wc;

				if(htObjectsNames==null){htObjectsNames = new Hashtable();}
				// An instance already present keeps the name it was first recorded under.
				if(!htObjectsNames.Contains(o))
				{
					htObjectsNames.Add(o,name);
				}

				// Only events that have a matching name_event sub receive a handler.
				AddEvents(name,ci,o);
			}
			else if(action=="dispose")
			{
				if(o!=null && o is IDisposable)
				{
					((IDisposable)o).Dispose();
				}
				if(o!=null)
				{
					htObjectsNames.Remove(o);
				}
				CRunner.htControls.Remove(name);
			}			
			return new MethodReturn(place);
		}

		/// <summary>
		/// Reads the next script expression as a CLR value of type t. Other primitives are
		/// evaluated as numbers and converted with Convert.ChangeType, which rounds to the nearest
		/// even integer, e.g. 3.7 gives 4 and 2.5 gives 2 for an int parameter.
		/// </summary>
		private object OutputValue(Type t,ref Place place,out RunReturn rr,ref Locals locals)
		{
			if(t==typeof(string) || t==typeof(char) || t==typeof(bool))
			{
				rr = CRunner.RunCode(place,true,true,ref locals);
				return Convert.ChangeType(rr.vString,t,CRunner.cul);
			}
			else if(t.IsPrimitive)
			{
				rr = CRunner.RunCode(place,false,true,ref locals);
				return Convert.ChangeType(rr.vDouble,t,CRunner.cul);
			}
			else if(typeof(Control).IsAssignableFrom(t))
			{
				// Controls are passed by script name, lowercased and looked up; an unknown name
				// falls back to CRunner.returnObject.
				rr = CRunner.RunCode(place,true,true,ref locals);
				rr.vString = rr.vString.ToLower(CRunner.cul);
				if(CRunner.htControls.Contains(rr.vString))
				{
					return ((WrapControl)CRunner.htControls[rr.vString]).control;
				}
				else
				{
					return CRunner.returnObject;
				}
			}
			else if(t == typeof(System.Drawing.Color))
			{
				// Colours travel as packed ARGB integers, matching the ToArgb form InputValue
				// produces.
				rr = CRunner.RunCode(place,false,true,ref locals);
				return System.Drawing.Color.FromArgb((int)rr.vDouble);
			}
			else if(typeof(System.IO.Stream).IsAssignableFrom(t))
			{
				// Peeks without consuming; a stream name in htStreams is consumed and a
				// placeholder RunReturn is built so the caller's place = rr.place still works.
				string nxt = CRunner.nextWord(false,ref place).Value.ToLower(CRunner.cul);
				if(CRunner.htStreams.Contains(nxt))
				{
					place.WordI ++;
					rr = new RunReturn(place,"",0,new Word(Word.WordType.Variable,"",0,0));
					return CRunner.htStreams[nxt];
				}
				else
				{
					rr = CRunner.RunCode(place,true,true,ref locals);
					return CRunner.returnObject;
				}
			}
			else if(t==typeof(System.Collections.ArrayList))
			{
				rr = CRunner.RunCode(place,true,true,ref locals);
				return ((WrapControl)CRunner.htControls[rr.vString.ToLower(CRunner.cul)]).control;
			}			
			else
			{
				// Other types rely on CRunner.returnObject, set by an earlier InputValue, e.g. a
				// property read that returned a non-primitive object.
				rr = CRunner.RunCode(place,true,true,ref locals);
				return CRunner.returnObject;
			}
		}

		/// <summary>
		/// Besides returning the string form, stores the raw result in CRunner.returnObject, which
		/// is how non-primitive values reach the next OutputValue call. Booleans become "true" or
		/// "false", arrays "Array", images "~~", colours their ARGB integer, anything else an empty
		/// string.
		/// </summary>
		private string InputValue(object rt)
		{
			if(rt == null)
			{
				CRunner.returnObject = null;
				return "";
			}
			else
			{
				Type t = rt.GetType();
				CRunner.returnObject = rt;
					
				string r;
				if(t.IsPrimitive || t == typeof(string))
				{
					r = (string) Convert.ChangeType(rt,typeof(string),CRunner.cul);
					if(t == typeof(bool))
					{
						r = r.ToLower(CRunner.cul);
					}
				}
				else if(t.IsArray)
				{
					r = "Array";
				}
				else if(typeof(System.Drawing.Image).IsAssignableFrom(t))
				{
					r = "~~";
				}
				else if(t == typeof(System.Drawing.Color))
				{
					r = ((System.Drawing.Color)rt).ToArgb().ToString(CRunner.cul);
				}
				else
				{
					r = "";
				}
				return r;
			}
		}

		/// <summary>
		/// Attaches HandleEvents to a named event at run time; throws when no instance exists yet
		/// or the class has no such event.
		/// </summary>
		public override void AddRunTimeEvent(object sender,string eventName)
		{
			SWrapObject swo = (SWrapObject) sender;
			object o = swo.Object;
			if(o==null)
			{
				throw new Exception("Object must first be created using New method.");
			}
			CClassInfo ci = swo.ClassInfo;
			if(ci.htEvents.Contains(eventName))
			{
				EventInfo ef = (EventInfo) ci.htEvents[eventName];
				ef.AddEventHandler(o,new System.EventHandler(HandleEvents));
			}
			else
			{
				throw new Exception("Event does not exist in object.");
			}
		}
			
		private System.EventHandler mainThreadHandler;
		/// <summary>
		/// Treats sender as a two-element array: the instance, mapped back to its script name, and
		/// the event name, lowercased to form the name_event sub key.
		/// </summary>
		private void HandleEventsOnMainThread(object sender,System.EventArgs e)
		{
			object[] o = (object[]) sender;
			string name = (string) htObjectsNames[o[0]];
			Place p = (Place) CRunner.htSubs[name + "_" + ((string) o[1]).ToLower(CRunner.cul)];
			Hashtable mapForRunMethod = new Hashtable();
			mapForRunMethod.Add("sender",name);
			CRunner.StartSub(p,mapForRunMethod);
		}

		/// <summary>
		/// Calls from a thread other than CRunner.tdRunning are re-dispatched through
		/// mainForm.Invoke, and this call returns without running the sub itself.
		/// </summary>
		private void HandleEvents(object sender,System.EventArgs e)
		{
			if(CRunner.tdRunning != System.Threading.Thread.CurrentThread)
			{
				CRunner.mainForm.Invoke(mainThreadHandler,new object[]{sender,e});
				return;
			}
			object[] o = (object[]) sender;
			string name = (string) htObjectsNames[o[0]];
			Place p = (Place) CRunner.htSubs[name + "_" + ((string) o[1]).ToLower(CRunner.cul)];
			Hashtable mapForRunMethod = new Hashtable();
			mapForRunMethod.Add("sender",name);
			CRunner.StartSub(p,mapForRunMethod);
		}

		private void AddEvents(string name,CClassInfo ci,object o)
		{
			foreach(DictionaryEntry de in ci.htEvents)
			{
				EventInfo ei = (EventInfo) de.Value;
				string eventName = ei.Name.ToLower(CRunner.cul);
				if(CRunner.htSubs.Contains(name + "_" + eventName))
				{
					ei.AddEventHandler(o,new System.EventHandler(HandleEvents));
				}
			}
		}

		/// <summary>
		/// Reads a name and a class name as string expressions, both lowercased; an unknown class
		/// raises a script error. The instance stays null until a constructor runs.
		/// </summary>
		public MethodReturn AddObject(Place place,ref Locals locals)
		{
			place.WordI++;
			RunReturn rr = CRunner.RunCode(place,true,true,ref locals);
			string name = rr.vString.ToLower(CRunner.cul);
			place = rr.place;
			place.WordI++;
			rr = CRunner.RunCode(place,true,true,ref locals);
			place = rr.place;
			place.WordI++;
			if(!CRunner.htClassInfo.Contains(rr.vString.ToLower(CRunner.cul)))
			{
				CRunner.ThrowError("Class name does not exist.",place.LineI);
			}
			CClassInfo ci = (CClassInfo) CRunner.htClassInfo[rr.vString.ToLower(CRunner.cul)];
			SWrapObject swo = new SWrapObject();
			swo.ClassInfo = ci;
			swo.Object = null;
			CRunner.htControls.Add(name,new WrapControl(swo,this));
			return new MethodReturn(place);
		}

		/// <summary>
		/// Splits a designer string at its first colon, e.g. "Obj1:MyClass" gives name obj1 and
		/// class myclass.
		/// </summary>
		public void ShortAdd(string s)
		{
			int sep = s.IndexOf(':');
			string name = s.Substring(0,sep).ToLower(CRunner.cul);
			string cname = s.Substring(sep+1).ToLower(CRunner.cul);
			CClassInfo ci = (CClassInfo) CRunner.htClassInfo[cname];
			SWrapObject swo = new SWrapObject();
			swo.ClassInfo = ci;
			swo.Object = null;
			CRunner.htControls.Add(name,new WrapControl(swo,this));
		}	
	}
}
