/*
 * Wraps a parameter dictionary holding two RenderParams sub-dictionaries, one under MH and one
 * under BE. The Create overloads build a fresh dictionary, made indirect unless told otherwise,
 * and can fill both entries through the property setters; reads turn each entry back into a
 * RenderParams through Resources.Get.
 */
using System;

namespace Dalronia.Core
{
    internal class MediaScreenParams : PdfWrapper {    
        public const string Type = "MediaScreenParams";

        public static PdfWrapper Factory(PdfDirectObject obj)
        {
            return new MediaScreenParams(obj);
        }

        public static MediaScreenParams Create(bool makeIndirect)
        {
            PdfDictionary dict = PdfObjectFactory.CreateDictionary();
            if (makeIndirect) PdfObjectFactory.MakeIndirect(dict);
            return new MediaScreenParams(dict);
        }

        public static MediaScreenParams Create()
        {
            // Calling Create with no flag makes the new dictionary indirect.
            return Create(true);
        }

        public static MediaScreenParams Create(bool makeIndirect, RenderParams primaryFunction, RenderParams secondaryFunction)
        {
            MediaScreenParams screenParams = Create(makeIndirect);
            screenParams.PrimaryFunction = primaryFunction;
            screenParams.SecondaryFunction = secondaryFunction;
            return screenParams;
        }

        public static MediaScreenParams Create(RenderParams primaryFunction, RenderParams secondaryFunction)
        {
            MediaScreenParams screenParams = Create(true);
            screenParams.PrimaryFunction = primaryFunction;
            screenParams.SecondaryFunction = secondaryFunction;
            return screenParams;
        }

        public MediaScreenParams(PdfDirectObject obj) : base(obj) { }
        
        public RenderParams PrimaryFunction {
            get { 
                // Returns null when MH is absent or not a dictionary, and also when Resources.Get
                // yields something other than a RenderParams.
                PdfDictionary dict = Dictionary["MH"] as PdfDictionary;
                if (dict == null) return null;                
                return Dalronia.Core.Resources.Get(dict, typeof(RenderParams)) as RenderParams;
            }
            set {                 
                Dictionary["MH"] = value.Dictionary;
            }
        }

        public RenderParams SecondaryFunction { 
            get {
                // Same lookup as PrimaryFunction, but on the BE key.
                PdfDictionary dict = Dictionary["BE"] as PdfDictionary;
                if (dict == null) return null;                
                return Dalronia.Core.Resources.Get(dict, typeof(RenderParams)) as RenderParams;
            }
            set {              
                Dictionary["BE"] = value.Dictionary;
            }
        }
    }
}
