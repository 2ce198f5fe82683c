using System;
using System.Diagnostics;

namespace Brinotro.Core.Mathematics {
	public class APR {
		/// <summary>
		/// The gap between the payment-to-loan ratio implied by an annual percentage rate and the
		/// ratio actually given. The rate is in percent per year, and /1200 turns it into a monthly
		/// fraction.
		/// </summary>
		private static double f0(double apr, double loanAmount, double paymentAmount, double numberOfPayments) {
			double i = apr / 1200.0;

			return i * Math.Pow(1 + i, numberOfPayments) / (Math.Pow(1 + i, numberOfPayments) - 1) - paymentAmount / loanAmount;
		}

		/// <summary>
		/// The derivative of f0 with respect to apr, used as the Newton step's slope. loanAmount
		/// and paymentAmount cancel out of it.
		/// </summary>
		private static double f1(double apr, double loanAmount, double paymentAmount, double numberOfPayments) {
			double i = apr / 1200.0;
			double z = numberOfPayments;
			double j = apr / 1200.0 * Math.Pow(1 + apr / 1200.0, z);
			double x = 1.0 / 1200.0 * Math.Pow(1 + i, z) + i * (z / 1200.0) * Math.Pow(1 + apr / 1200.0, z - 1);
			double y = Math.Pow(1 + i, z) - 1;
			double a = z / 1200.0 * Math.Pow(1 + apr / 1200.0, z - 1);

			return (x * y - j * a) / Math.Pow(y, 2);
		}

		public static double Calculate(double loanAmount, double paymentAmount, double numberOfPayments) {
			return Calculate(loanAmount, paymentAmount, numberOfPayments, 10);
		}

		/// <summary>
		/// Calculates the APR for a given loan amount, payment amount, and total number of payments.
		/// </summary>
		public static double Calculate(double loanAmount, double paymentAmount, double numberOfPayments, double initialRate) {
			// Round our given elements
			numberOfPayments = Math.Round(numberOfPayments);
			// Inputs are rounded to whole payments and to cents before solving. For example, 359.6
			// payments become 360.
			paymentAmount = Math.Round(paymentAmount, 2);
			loanAmount = Math.Round(loanAmount, 2);
			
			// Doesn't make any sense otherwise
			if ((numberOfPayments <= 0) || (paymentAmount <= 0) || (loanAmount <= 0))
				return Double.NaN;
			
			// Start with what they gave us
			// Our final rate
			double r = initialRate;

			// Our running estimations for the function value and its 1st derivative
			double f0Value;  // function value
			// Both values are recomputed on each pass.
			double f1Value;  // 1st derivative
			
			// We will keep repeating up to 10,000 iterations or until one of two exit conditions is met
			// to find r
			for (int counter = 0; counter < 10000; counter++) {
				// Calculate 1st derivative with the latest r
				f1Value = f1(r, loanAmount, paymentAmount, numberOfPayments);
				
				// If f1 equals 0, r is the exact solution. No need to run again, just use r
				if (f1Value == 0) {
					// Stops when the slope is zero, because the Newton step would divide by zero.
					// r is then returned as it stands.
					Trace.WriteLine("Found APR in " + counter.ToString() + " iterations");
					break;
				}
				
				// Calculate the function value with the latest r
				f0Value = f0(r, loanAmount, paymentAmount, numberOfPayments);
				
				// The acceptable f0 answer
				if (Math.Abs(f0Value) < 0.0000000001) {
					Trace.WriteLine("Found APR in " + counter.ToString() + " iterations");
					break;
				}
				
				// Apply the difference to the interest rate as per Newton's Method
				// http://mathworld.wolfram.com/NewtonsMethod.html
				r = r - f0Value / f1Value;
			}
			
			// If 10,000 passes end without converging, the last estimate is returned anyway. A
			// starting rate of 0 makes f0 and f1 undefined (0/0).
			return r;
		}
	}
}
