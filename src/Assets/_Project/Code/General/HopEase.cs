// Easing functions: t from 0 to 1 gives the eased progress from 0 to 1.
namespace HopEase {
	public static class Easing {
		public static class Quadratic {
			// fast at first, slowing to the end
			public static float Out(float t) {
				return t * (2f - t);
			}
		}
	}
}
