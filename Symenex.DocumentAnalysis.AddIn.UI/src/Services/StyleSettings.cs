/*
 * Immutable descriptions of how markup is drawn in Word. The abstract base holds only the markup
 * kind, which each subclass sets. HighlightStyle and UnderlineStyle add their Word settings and
 * define value equality, so two instances with the same settings compare equal and hash alike.
 */
using Microsoft.Office.Interop.Word;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;

namespace Symenex.DocumentAnalysis.AddIn.UI.Services
{
    public abstract class StyleSettings
    {
        /// <summary>
        /// Set by the subclass constructor, either Highlight or Underline. It is not part of
        /// Equals, but a type match already implies the same value.
        /// </summary>
        public readonly DocumentMarkupType MarkupType;

        protected StyleSettings(DocumentMarkupType markupType)
        {
            MarkupType = markupType;
        }
    }

    public class HighlightStyle : StyleSettings
    {
        public readonly WdColorIndex HighlightType;
        public readonly WdColor BackgroundColor;
        public readonly WdColor ForegroundColor;
        public readonly WdTextureIndex Texture;

        /// <summary>
        /// The parameters put foreground before background, while the fields list background first.
        /// Callers must pass them in parameter order.
        /// </summary>
        public HighlightStyle(WdColorIndex highlightType, WdColor foregroundColor, WdColor backgroundColor, WdTextureIndex texture)
            : base(DocumentMarkupType.Highlight)
        {
            HighlightType = highlightType;
            BackgroundColor = backgroundColor;
            ForegroundColor = foregroundColor;
            Texture = texture;
        }

        protected bool Equals(HighlightStyle other)
        {
            return HighlightType == other.HighlightType && BackgroundColor == other.BackgroundColor && ForegroundColor == other.ForegroundColor && Texture == other.Texture;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact runtime type match is required, so an instance of a further subclass never
            // equals a plain HighlightStyle with the same fields.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((HighlightStyle)obj);
        }

        public override int GetHashCode()
        {
            // Combines the four enum values by multiplying by 397 and XOR-ing. unchecked makes
            // overflow wrap instead of throwing, and equal fields always give equal hashes,
            // matching Equals.
            unchecked
            {
                var hashCode = (int)HighlightType;
                hashCode = (hashCode * 397) ^ (int)BackgroundColor;
                hashCode = (hashCode * 397) ^ (int)ForegroundColor;
                hashCode = (hashCode * 397) ^ (int)Texture;
                return hashCode;
            }
        }
    }

    public class UnderlineStyle : StyleSettings
    {
        public readonly WdUnderline UnderlineType;
        public readonly WdColor UnderlineColor;

        public UnderlineStyle(WdUnderline underlineType, WdColor underlineColor)
            : base(DocumentMarkupType.Underline)
        {
            UnderlineType = underlineType;
            UnderlineColor = underlineColor;
        }

        protected bool Equals(UnderlineStyle other)
        {
            return UnderlineType == other.UnderlineType && UnderlineColor == other.UnderlineColor;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((UnderlineStyle)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Same multiply-and-XOR scheme over the two fields that Equals compares.
                return ((int)UnderlineType * 397) ^ (int)UnderlineColor;
            }
        }
    }
}
