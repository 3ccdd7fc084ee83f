/*
 * Carries a flow extent and a reversal flag between break iterations, and Clone re-expresses them
 * for a rotation or another target orientation.
 */
using Dalronia.Core;
using Dalronia.Xml.FO.Borders;

namespace Dalronia.Xml.FO.Flow.Iterators {
	internal class BreakState {	
		public FlowBox Extent;
		public bool Reversed;
		public BreakState Clone(Orientation orientation,int rotation,Orientation target) {
			if(rotation == 0 && ReferenceEquals(orientation,target))
				return this;
			BreakState result = new BreakState();
			result.Extent = Extent.Clone(orientation,rotation);
			Orientation rotated = Orientation.Rotate(orientation,rotation);
			// Null means the rotated end direction cannot match the target; a start-direction
			// mismatch only toggles Reversed.
			if(rotated.EndDirection != target.EndDirection) return null;
			result.Reversed = Reversed ^ !(rotated.StartDirection == target.StartDirection);
			return result;
		}
	}	
}
