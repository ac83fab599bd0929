/*
 * Describes one button a tutorial step leaves usable. It matches on Id, and on SubId unless SubId
 * is empty (the default), and carries an optional pointer and animation flags.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
	public class TutorialActiveButton
	{
		public string Id { get; private set; }

		public string SubId { get; private set; }

		public PointerConfig Pointer { get; private set; }

		public bool Animate { get; private set; }

		public bool PathAnimate { get; private set; }

		public TutorialActiveButton(string id, string subId = "", PointerConfig pointer = null, bool animate = false, bool pathAnimate = false)
		{
			Id = id;
			SubId = subId;
			Pointer = pointer;
			Animate = animate;
			PathAnimate = pathAnimate;
		}
	}
}
