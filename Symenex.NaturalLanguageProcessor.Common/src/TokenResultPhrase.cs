/*
 * Holds one phrase of a result: its token list, an optional mark token, a diagnostic message and
 * flags, serialized through the data contract. GetLowestTokenId gives the phrase's position for
 * ordering and tie-breaking, and LazyLexView gives a space-joined text view built once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Symenex.NaturalLanguageProcessor
{
    [DataContract( Namespace = "http://www.symenex.example/2015/shared" )]
    public class TokenResultPhrase : ITokenResultPhrase
    {
        [DataMember(EmitDefaultValue = false)]
        public bool OnlyShowIfDiagnosticsEnabled { get; set; }

        private string _lazyLexView;
        public string LazyLexView
        {
            get
            {
                // Built on first read and cached, so later changes to Tokens do not show in it;
                // tokens are joined with single spaces whatever their whitespace flags.
                return _lazyLexView ?? ( _lazyLexView = Tokens.Aggregate( "", ( text , token ) => text + " " + token.Text ).Trim() );
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public List<IToken> Tokens { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public IToken Mark { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string DiagnosticMessage { get; set; }
        
        /// <summary>
        /// Returns the smallest Id among Mark and the non-null tokens, or int.MaxValue when there
        /// are none; a mark of 4 with tokens 6 and 2 gives 2.
        /// </summary>
        public int GetLowestTokenId()
        {
            int lowestId = int.MaxValue;
            if ( Mark != null )
            {
                lowestId = Mark.Id;
            }
            if ( Tokens != null )
            {
                foreach ( var token in Tokens )
                {
                    if ( token != null && lowestId > token.Id )
                    {
                        lowestId = token.Id;
                    }
                }
            }
            return lowestId;
        }

        [DataMember( EmitDefaultValue = false )]
        public bool Anchor { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so the data contract serializer does not write it.
        /// </summary>
        public Dictionary<int , string> FixMarkups { get; set; }

    }
}
