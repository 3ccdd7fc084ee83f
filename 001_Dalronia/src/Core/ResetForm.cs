/*
 * Defines three action wrappers, for reset-form, JavaScript and rendition actions, each keeping
 * its values in the dictionary reached through n0318. All three follow one pattern: a private
 * Create(bool register) builds a dictionary whose S entry names the action type, gets the typed
 * wrapper from Resources.Get, and passes the dictionary to PdfObjectFactory.n0787 only when
 * register is true; the public overloads then assign properties. Overloads without a register
 * argument always pass true. JavaScriptAction and RenditionAction decode JS the same way, from
 * either a string or a stream.
 */
using System;
using Dalronia.n0001;

namespace Dalronia.Core
{
    #region ResetFormAction

    internal class ResetFormAction : ActionBase
	{
		/// <summary>
		/// Written into S by Create; new hides the inherited Type member.
		/// </summary>
		public new const string Type="ResetForm";

        // The field or dictionary values to be reset(optional).
		private FormFieldList fields;

		/// <summary>
		/// Wraps an existing action object; the Create methods build a new one.
		/// </summary>
		public ResetFormAction(PdfDirectObject obj) : base(obj)
		{
		}

        private static ResetFormAction Create(bool register)
        {
            PdfDictionary d = PdfObjectFactory.n0333();
            d["S"]=PdfObjectFactory.n0336(Type);
            ResetFormAction o=Resources.Get(d,typeof(ResetFormAction)) as ResetFormAction;
            // The dictionary goes to n0787 only when register is true; the wrapper is returned
            // either way.
            if(register)PdfObjectFactory.n0787(d);
            return o;
        }

        /// <summary>
        /// Fields and Flags each write their own entry, so assigning them one after the other
        /// leaves both set.
        /// </summary>
        public static ResetFormAction Create(bool register,FormFieldList fields,BindingScope Flags)
        {
            ResetFormAction o=Create(register);
            o.Fields=fields;
            o.Flags=Flags;
            return o;
        }

        public static ResetFormAction Create(bool register,BindingScope Flags)
        {
            ResetFormAction o=Create(register);
            o.Flags=Flags;
            return o;
        }

        public static ResetFormAction Create(bool register,FormFieldList fields)
        {
            ResetFormAction o=Create(register);
            o.Fields=fields;
            return o;
        }


        public static ResetFormAction Create(FormFieldList fields,BindingScope Flags)
        {
            ResetFormAction o=Create(true);
            o.Fields=fields;
            o.Flags=Flags;
            return o;
        }

        public static ResetFormAction Create(BindingScope Flags)
        {
            ResetFormAction o=Create(true);
            o.Flags=Flags;
            return o;
        }

        public static ResetFormAction Create(FormFieldList fields)
        {
            ResetFormAction o=Create(true);
            o.Fields=fields;
            return o;
        }



        #region Properties

        // The field or dictionary values to be reset.
        public FormFieldList Fields
        {
            get
            {
                // The list is cached after first use; if Fields is absent the result stays null
                // and the next read checks again.
                if(fields!=null)return fields;
                PdfArray a=n0318["Fields"] as PdfArray;
                if(a!=null)fields=new FormFieldList(n0318,"Fields",false);         
                return fields;
            }
            set
            {
                fields=value;
                // Caches the list, then stores as the Fields entry the object that the list's
                // n3C65 holds under n3C66.
                n0318["Fields"]=fields.n3C65[fields.n3C66];
            }
        }

        // The flags(optional).
        public BindingScope Flags
        {
            get
            {
                PdfInteger n=n0318["Flags"] as PdfInteger;
                // An absent or non-integer Flags entry reads as BindingScope.None.
                if(n==null)return BindingScope.None;
                return (BindingScope)n.n02AF;
            }
            set
            {
                // The enum's integer value is stored as the Flags entry.
                n0318["Flags"]=PdfObjectFactory.n033B((int)value);
            }
        }

        #endregion

    }


    #endregion




    #region JavaScriptAction

    // ISO 32000-1:2008 12.6.4.16
    // 12.6.4.16 JavaScript actions
    internal class JavaScriptAction : ActionBase
    {
        public new const string Type="JavaScript";

        public JavaScriptAction(PdfDirectObject obj) : base(obj)
        {
        }

        private static JavaScriptAction Create(bool register)
        {
            PdfDictionary d = PdfObjectFactory.n0333();
            d["S"]=PdfObjectFactory.n0336(Type);
            JavaScriptAction o=Resources.Get(d,typeof(JavaScriptAction)) as JavaScriptAction;
            // Same register rule as the other actions: n0787 receives the dictionary only when
            // register is true.
            if(register)PdfObjectFactory.n0787(d);
            return o;

        }

        public static JavaScriptAction Create(bool register,string script)
        {
            JavaScriptAction o=Create(register);
            o.Script=script;
            return o;
        }

        public static JavaScriptAction Create(string script)
        {
            JavaScriptAction o=Create(true);
            o.Script=script;
            return o;
        }



        public string Script
        {
            get
            {
                PdfBaseObject p=n0318["JS"];
                if(p==null)return null;
                // JS may be a text string, returned directly, or a stream that is read below.
                if(p is PdfString) return (p as PdfString).Value;
                System.IO.Stream s=(p as PdfStream).n031E();
                const int bufferSize=65536;
                byte[] data=new byte[bufferSize];
                char[] cdata=new char[bufferSize];
                string str=null;
                int read;
                // Reads in 64 KiB chunks; each byte is widened to a char with the same numeric
                // value and appended, so a 3-byte stream gives a 3-character string.
                while((read=s.Read(data,0,bufferSize))!=0)
                {
                    Array.Copy(data,cdata,read);
                    string d=new string(cdata,0,read);
                    str+=d;
                }
                // An empty stream leaves str null, so null is returned, the same result as a
                // missing JS entry.
                return str;
            }
            set
            {
                // Replaces JS with the object from n0358, whatever kind of object was stored there
                // before.
                n0318["JS"]=PdfObjectFactory.n0358(value);
            }
        }
    }

    #endregion

    #region RenditionAction

    /// <summary>
    /// <para>A rendition action (PDF 1.5) controls the playing of multimedia content.</para>
    /// </summary>

    internal class RenditionAction : ActionBase
	{
		public new const string Type="Rendition";

		public RenditionAction(PdfDirectObject obj) : base(obj)
		{
		}


        private static RenditionAction Create(bool register)
        {
            PdfDictionary d = PdfObjectFactory.n0333();
            d["S"]=PdfObjectFactory.n0336(Type);
            RenditionAction o=Resources.Get(d,typeof(RenditionAction)) as RenditionAction;
            if(register)PdfObjectFactory.n0787(d);
            return o;
        }

        public static RenditionAction Create(bool register,string script)
        {
            RenditionAction o=Create(register);
            o.Script=script;
            return o;
        }

        /// <summary>
        /// Operation, Rendition and Annotation are assigned in that order, each writing its own
        /// key: OP, R and AN.
        /// </summary>
        public static RenditionAction Create(bool register,RenditionOperation operation,MediaRendition rendition,AnnotationReference annotation)
        {
            RenditionAction o=Create(register);
            o.Operation=operation;
            o.Rendition=rendition;
            o.Annotation=annotation;
            return o;
        }

        public static RenditionAction Create(bool register,RenditionOperation operation,MediaRendition rendition,AnnotationReference annotation,string script)
        {
            RenditionAction o=Create(register);
            o.Operation=operation;
            o.Rendition=rendition;
            o.Annotation=annotation;
            o.Script=script;
            return o;
        }

        /// <summary>
        /// Creates a registered action that carries only a JS script.
        /// </summary>
        public static RenditionAction Create(string script)
        {
            RenditionAction o=Create(true);
            o.Script=script;
            return o;
        }

        public static RenditionAction Create(RenditionOperation operation,MediaRendition rendition,AnnotationReference annotation)
        {
            RenditionAction o=Create(true);
            o.Operation=operation;
            o.Rendition=rendition;
            o.Annotation=annotation;
            return o;
        }

        public static RenditionAction Create(RenditionOperation operation,MediaRendition rendition,AnnotationReference annotation,string script)
        {
            RenditionAction o=Create(true);
            o.Operation=operation;
            o.Rendition=rendition;
            o.Annotation=annotation;
            o.Script=script;
            return o;
        }




		public MediaRendition Rendition
		{
			get
            {   PdfDictionary d=n0318["R"] as PdfDictionary;
                if(d==null)return null; 
                return Resources.Get(d,typeof(MediaRendition)) as MediaRendition;
            }
            set
            {
                // Stores the rendition's own dictionary object under R, so the wrapper and the
                // entry refer to the same dictionary.
                n0318["R"]=value.n0318;
            }
		}

		public AnnotationReference Annotation
		{
			get
            {
                PdfDictionary d=n0318["AN"] as PdfDictionary;
                if(d==null)return null;
                return Resources.Get(d,typeof(AnnotationReference)) as AnnotationReference;
            }
			set
            {
                // Stores the annotation wrapper's n0318 under AN.
                n0318["AN"]=value.n0318;
            }
		}

		public RenditionOperation Operation
		{
			get
            {
                PdfInteger n=n0318["OP"] as PdfInteger;
                // A missing OP entry reads as NoOperation; otherwise the integer value is cast
                // straight to RenditionOperation.
                if(n==null)return RenditionOperation.NoOperation;
                return (RenditionOperation)(int)n.Value;
            }
			set
            {
                n0318["OP"]=PdfObjectFactory.n033B((int)value);
            }
		}

        public string Script
        {
            // Script to be executed(required for ECMAScript media
            // players, optional for non-ECMAScript media players),	specified as either a text string or a text stream.
            get
            {
                PdfBaseObject p=n0318["JS"];
                if(p==null)return null;
                if(p is PdfString)  return (p as PdfString).Value;            
                System.IO.Stream s=(p as PdfStream).n031E();
                const int bufferSize=65536;
                byte[] data=new byte[bufferSize];
                char[] cdata=new char[bufferSize];
                string str=null;
                int read;
                // Same decoding as JavaScriptAction.Script: 64 KiB chunks, one char per byte, and
                // null for an empty stream.
                while((read=s.Read(data,0,bufferSize))!=0)
                {
                    Array.Copy(data,cdata,read);
                    string d=new string(cdata,0,read);
                    str+=d;
                }
                return str;
            }
            set
            {
                n0318["JS"]=PdfObjectFactory.n0358(value);
            }
        }
	}


    #endregion

}
