/*
 * Keeps the current and previous button sets; each Update shifts current into previous before
 * storing the new value.
 */
namespace RALRORIO.Dragoon
{
	class InputState
	{
		InputButtons current;
		public InputButtons Current
		{
			get { return current; }
		}
		InputButtons previous;
		public InputButtons Previous
		{
			get { return previous; }
		}

		public void Clear()
		{
			current = previous = InputButtons.Neutral;
		}

		public void Update(InputButtons value)
		{
			previous = current;
			current = value;
		}
	}
}
