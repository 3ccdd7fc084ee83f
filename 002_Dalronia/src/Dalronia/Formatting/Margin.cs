namespace Dalronia.Formatting 
{
	using MarginStack = Dalronia.TextData;
    using System;

    /// <summary>
    /// Content margin with stack over.
    /// </summary>
    internal sealed class StackedMargin : Margin 
    {
        private MarginStack stackOptions;

        /// <summary>
        /// Initializes a new instance of the StackedMargin class.
        /// </summary>
        /// <param name="stackOptions">Stack over options.</param>
        public StackedMargin( MarginStack stackOptions ) 
        {
            this.stackOptions = stackOptions;
        }

        /// <summary>
        /// Gets or sets the stack over options.
        /// </summary>
        /// <value>Stack over options.</value>
        public override MarginStack Stack 
        {
            get 
            {
                return stackOptions;
            }
            set 
            {
                stackOptions = value;
            }
        }

        /// <summary>
        /// Clones this stacked margin.
        /// </summary>
        /// <returns></returns>
        public override Margin Clone() 
        {
            // Each clone gets its own stack options, so editing one margin's stack does not change
            // another's.
            return new StackedMargin( stackOptions.Clone() );
        }
    }

    /// <summary>
    /// Content margin given by a length.
    /// </summary>
    internal sealed class LengthMargin : Margin 
    {
        private double length;
        private readonly bool isStar;
        private bool isAuto;
        private bool isVisible = true;

        /// <summary>
        /// Initializes a new instance of the LengthMargin class.
        /// </summary>
        /// <param name="length">Lenght of the margin.</param>
        /// <param name="isStar">Star flag.</param>
        /// <param name="isAuto">Auto flag.</param>
        public LengthMargin( double length, bool isStar, bool isAuto ) 
        {
            this.isStar = isStar;
            this.isAuto = isAuto;
            this.length = length;
        }

        /// <summary>
        /// Initializes a new instance of the LengthMargin class.
        /// </summary>
        /// <param name="length">Lenght of the margin.</param>
        /// <param name="isStar">Star flag.</param>
        /// <param name="isAuto">Auto flag.</param>
        /// <param name="isVisible">Visible flag.</param>
        public LengthMargin( double length, bool isStar, bool isAuto, bool isVisible ) 
        {
            this.isStar = isStar;
            this.isAuto = isAuto;
            this.length = length;
            this.isVisible = isVisible;
        }

        /// <summary>
        /// Gets or sets the margin length.
        /// </summary>
        /// <value>Margin length.</value>
        public double Length 
        {
            get 
            {
                return length;
            }
            set 
            {
                length = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this margin is <c>auto</c>.
        /// </summary>
        /// <value><c>True</c> if this instance is <c>auto</c>; otherwise, <c>false</c>.</value>
        public bool IsAuto {
            get {
                return isAuto;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this margin is visible.
        /// </summary>
        /// <value><c>True</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible {
            get {
                return isVisible;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this margin is <c>star</c>.
        /// </summary>
        /// <value><c>True</c> if this instance is <c>star</c>; otherwise, <c>false</c>.</value>
        public bool IsStar {
            get {
                return isStar;
            }
        }

        /// <summary>
        /// Converts to string representation.
        /// </summary>
        /// <returns>String respresentation.</returns>
        public override string ToString() {
            // Auto takes precedence over star. An auto margin prints "auto" whatever its length.
            if( IsAuto ) {
                return "auto";
            }
            if( isStar ) {
                // The length is printed to 2 places with a "pt*" suffix for star margins, giving
                // for example "12.5pt*".
                return Utils.GetStringRepresentation( length, 2 ) + "pt*";
            }

            return Utils.GetStringRepresentation( length, 2 ) + "pt";
        }

        /// <summary>
        /// Gets the margin stack over options.
        /// </summary>
        /// <value>Stack over options</value>
        /// <remarks>
        /// This member is designed to be called for <see cref="StackedMargin"/> class.
        /// For this class it throws an exception.
        /// </remarks>
        public override MarginStack Stack {
            get {
                throw new InvalidOperationException( "This is valid only for stackable margins." );
            }
            set {
                throw new InvalidOperationException( "This is valid only for stackable margins." );
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override Margin Clone() 
        {
            // This returns a new instance, so changing Length on a clone does not change the
            // original.
            return new LengthMargin( length, isStar, isAuto, isVisible );
        }
    }
}
