/*
 * Describes the VBA project part of an Office package and creates its single VbaProjectContent
 * child the first time it is asked for.
 */
namespace Office.Binary.Packaging
{
    class VbaProjectPart : PartBase
    {
        /// <summary>
        /// Stays null until VbaProject is first read, then holds the child part returned by
        /// AddPart.
        /// </summary>
        protected VbaProjectContent vbaProject;


        internal VbaProjectPart(PackageContainer owner)
            : base(owner, 0) {
        }


        public override string ContentType
        {
            get { return "application/vnd.ms-office.vbaProject"; }
        }


        public override string RelationshipType
        {
            get { return "http://schemas.microsoft.com/office/2006/relationships/vbaProject"; }
        }


        public override string FolderName
        {
            get { return "vbaProject"; }
        }


        public override string DefaultExtension
        {
            get
            {
                return ".bin";
            }
        }
        public override string Suffix
        {
            get { return @""; }
        }


        public VbaProjectContent VbaProject
        {
            get
            {
                // Creation happens only once: later reads return the cached part, so AddPart is
                // not called again.
                if (vbaProject == null)
                    vbaProject = AddPart<VbaProjectContent>(new VbaProjectContent(this));

                return vbaProject;
            }
        }
    }
}
