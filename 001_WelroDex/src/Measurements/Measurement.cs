/*
 * Holds one immutable reading of integer start and end, a timestamp and an amount, set only by the
 * constructor; start is a property, the rest are getter methods.
 */
using System;

namespace Measurements {
	class Measurement {
		private int start;
		private int end;
		private DateTime timestamp;
		private double amount;

		public Measurement(int start, int end, DateTime timestamp, double amount) {
			this.start = start;
			this.end = end;
			this.timestamp = timestamp;
			this.amount = amount;
		}

		public int Start {
			get { return start; }
		}
		
		public int GetEnd() {
			return end;
		}

		public DateTime GetTimestamp() {
			return timestamp;
		}

		public double GetAmount() {
			return amount;
		}
	}
}
