/*
 * An ILayout that draws into forms and places each finished one on a range of the publication's
 * pages. With shared set, one form is reused across the whole range; otherwise each page from
 * firstPage to lastPage gets its own. The call order is n341E to open a form, drawing through
 * Dest, then n3420 with the index n341E returned to place it.
 */
using System;
using System.Collections.Generic;
using Dalronia.Publisher.Formats;
using Dalronia.Xml;

namespace Dalronia.Publisher.Layouts
{
    using Publisher = Dalronia.Publisher;
    internal class RangeLayout : ILayout
    {
        private readonly Rectangle2 defaultBox;
        private readonly Publication publication;
        private readonly List<Canvas> forms;
        private readonly int formCount;
        private readonly int firstPage;
        private readonly int lastPage;
        private readonly Log log;

        private Publisher.Formats.Document parent;
        private int current = -1;
        private Double stateValue;

        public RangeLayout(Rectangle2 defaultBox, Publication publication, Log log, int firstPage, int lastPage, bool shared,Double stateValue)
        {
            if (shared)
            {
                formCount = 1;
            }
            else
            {
                // For example, pages 2 to 7 give six forms.
                formCount = lastPage - firstPage + 1;
            }
            this.firstPage = firstPage;
            this.stateValue = stateValue;
            this.lastPage = lastPage;
            this.defaultBox = defaultBox;
            this.publication = publication;
            this.log = log;
            forms = new List<Canvas>();
        }

        int ILayout.n341E(Rectangle2 box, IPageContext pageContext)
        {
            // Only the first formCount calls create a form, each with n342E set from n338F for
            // stateValue. Later calls only advance the index, and Dest is null for them.
            if (current < formCount - 1)
            {
                if (box == null)
                {
                    box = defaultBox;
                }
                Canvas form = publication.Forms.Add(box);
				form.n342E = form.n338F[new n33AA(stateValue)];
                forms.Add(form);

                if (pageContext != null)
                {
                    pageContext.Dest = form;
                }                
            }
            current++;
            return current;
        }

        void ILayout.n42A9(int index, IPageContext pageContext)
        {
            current = index;
        }

        void ILayout.n3420(int index)
        {
            // Placement needs the index passed in to match the current one. Form k goes on page
            // firstPage + k and then on every formCount-th page up to lastPage. For pages 2 to 7
            // unshared, form 1 lands on page 3 only; shared, form 0 lands on pages 2 through 7.
            if (current < formCount)
            {
                if (current == index)
                {
                    int i = firstPage + current;
                    while (i <= lastPage)
                    {
                        publication.Pages[i].n42AA(forms[current], publication.Pages[i].BBox);
                        i += formCount;
                    }
                }
            }
        }

        Canvas ILayout.Dest
        {
            get 
            {
                if (current >= 0 && current < formCount)
                {
                    return forms[current];
                }
                return null;
            }
        }

        public bool IsSequential
        {
            get
            {
                return true;
            }
        }

        public Publisher.Layouts.Publication Owner
        {
            get
            {
                return publication;
            }
        }

        public Log Log
        {
            get
            {
                return log;
            }
        }

        public Publisher.Formats.Document Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }
    }
}
