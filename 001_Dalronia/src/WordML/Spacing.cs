/*
 * Reads the spacing attributes of a WordML element into strings: space before and after, their
 * line-based forms, autospacing flags, line height and its rule. When only a line-based amount is
 * given, ReadElement turns it into a text expression in before or after. Merge fills this object's
 * unset fields from another. The copy constructor lets callers merge into a copy instead of
 * changing a shared object.
 */
namespace Dalronia.WordML
{
	internal class Spacing
	{
		private string before = null;
        private string beforeLines = null;
		private string beforeAutospacing = null;
		private string after = null;
        private string afterLines = null;
		private string afterAutospacing = null;
		private string line = null;
		private string lineRule = null;
		public Spacing()
		{
			InitDefaults();
		}

		/// <summary>
		/// Copies all eight fields; a null orig yields the defaults of InitDefaults.
		/// </summary>
		public Spacing(Spacing orig)
		{
			InitDefaults();
			if( orig == null )
			{
				return;
			}

			before = orig.GetBefore();
            beforeLines = orig.GetBeforeLines();
			beforeAutospacing = orig.GetBeforeAutospacing();
			after = orig.GetAfter();
            afterLines = orig.GetAfterLines();
			afterAutospacing = orig.GetAfterAutospacing();
			line = orig.GetLine();
			lineRule = orig.GetLineRule();
		}

		public Spacing( WordMlReader xmlReader )
		{
			InitDefaults();
			ReadElement( xmlReader );
		}

		protected void ReadElement( WordMlReader xmlReader )
		{
			// Without attributes every field keeps its default, and the line-based conversion
			// below has nothing to act on.
			if( xmlReader.HasAttributes )
			{
				string tempVal = null;

				tempVal = xmlReader.GetAttribute( "w:before" );
                if (tempVal != null && tempVal.Length != 0)
                {
                    before = tempVal;
                }

				tempVal = xmlReader.GetAttribute( "w:before-lines" );
                if (tempVal != null && tempVal.Length != 0)
                {
                    beforeLines = tempVal;
                }

				tempVal = xmlReader.GetAttribute( "w:before-autospacing" );
                if (tempVal != null && tempVal.Length != 0)
                {
                    beforeAutospacing = tempVal;
                }

				tempVal = xmlReader.GetAttribute( "w:after" );
                if (tempVal != null && tempVal.Length != 0)
                {
                    after = tempVal;
                }

				tempVal = xmlReader.GetAttribute( "w:after-lines" );
                if (tempVal != null && tempVal.Length != 0)
                {
                    afterLines = tempVal;
                }

				tempVal = xmlReader.GetAttribute("w:after-autospacing");
                if (tempVal != null && tempVal.Length != 0)
                {
                    afterAutospacing = tempVal;
                }

				tempVal = xmlReader.GetAttribute( "w:line" );
                if (tempVal != null && tempVal.Length != 0)
                {
                    line = tempVal;
                }

				tempVal = xmlReader.GetAttribute( "w:line-rule" );
                if (tempVal != null && tempVal.Length != 0)
                {
                    lineRule = tempVal;
                }
            }

            // Applies only when no absolute before value was read. The result is a text
            // expression, not a computed number: before-lines "100" gives before
            // "100*1.147em*0.01".
            if (before == null && beforeLines != null)
            {
                before = beforeLines + "*1.147em*0.01";
            }

            // Same rule for after: an absolute w:after always takes priority over w:after-lines.
            if (after == null && afterLines != null)
            {
                after = afterLines + "*1.147em*0.01";
            }

			xmlReader.MoveToElement();
		}

		public string GetBefore()
		{
			return before;
		}

		public string GetBeforeLines()
		{
			return beforeLines;
		}

		public string GetBeforeAutospacing()
		{
			return beforeAutospacing;
		}

		public string GetAfter()
		{
			return after;
		}

		public string GetAfterLines()
		{
			return afterLines;
		}

		public string GetAfterAutospacing()
		{
			return afterAutospacing;
		}

		public string GetLine()
		{
			return line;
		}

		public string GetLineRule()
		{
			return lineRule;
		}

		/// <summary>
		/// Fills only fields that are null here, so this object's values win and meta is not
		/// changed. Example: here before="240" and meta before="120" after="60" give before="240",
		/// after="60".
		/// </summary>
		public void Merge( Spacing meta )
		{
			if( meta == null )
			{
				return;
			}

            if (before == null && meta.before != null)
            {
                before = meta.before;
            }

            if (beforeLines == null && meta.beforeLines != null)
            {
                beforeLines = meta.beforeLines;
            }

            // InitDefaults sets both autospacing flags to "off", and reading or copying only
            // replaces them with non-empty text. So they are not null on objects built here and
            // keep their own values.
            if (beforeAutospacing == null && meta.beforeAutospacing != null)
            {
                beforeAutospacing = meta.beforeAutospacing;
            }

            if (after == null && meta.after != null)
            {
                after = meta.after;
            }

            if (afterLines == null && meta.afterLines != null)
            {
                afterLines = meta.afterLines;
            }

            if (afterAutospacing == null && meta.afterAutospacing != null)
            {
                afterAutospacing = meta.afterAutospacing;
            }

            if (line == null && meta.line != null)
            {
                line = meta.line;
            }

            if (lineRule == null && meta.lineRule != null)
            {
                lineRule = meta.lineRule;
            }
        }

		/// <summary>
		/// Fields start null so Merge can tell unset from set; the autospacing flags start as "off"
		/// instead.
		/// </summary>
		protected void InitDefaults()
		{
			before = null;
            beforeLines = null;
			beforeAutospacing = "off";
			after = null;
            afterLines = null;
			afterAutospacing = "off";
			line = null;
			lineRule = null;
		}
	}
}
