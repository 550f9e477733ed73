/*
 * Wraps one changeable string in an object, so that holders can share it by reference.
 */
namespace Charting {
	public class TextContainer {
		public string Text;

		public TextContainer(string text) => this.Text = text;
	}
}
