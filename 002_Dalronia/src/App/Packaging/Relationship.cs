/*
 * Holds one relationship as an id, a target string and a target Uri. The constructor sets them and
 * the properties can change them. Nothing keeps Target and TargetUri consistent with each other.
 */
using System;

namespace App.Packaging
{
    public class Relationship
    {
        protected string id;
        protected string target;
        protected Uri targetUri;

        public Relationship(string id, string target, Uri targetUri)
        {
            this.id = id;
            this.target = target;
            this.targetUri = targetUri;
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Target
        {
            get { return target; }
            set { target = value; }
        }

        public Uri TargetUri
        {
            get { return targetUri; }
            set { targetUri = value; }
        }
    }
}
