/*
 * Groups three strings in a value type with public fields.
 */
namespace Minerex.ClientFunctionality {
	public struct Opinion_T {
		public string markup;
		public string cite_representation;
		public string short_text;
	} ;
}
