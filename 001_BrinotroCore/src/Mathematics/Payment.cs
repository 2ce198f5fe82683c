using System;

namespace Brinotro.Core.Mathematics
{
	/// <summary>
	/// Gives the level payment for an amortized loan.
	/// </summary>
	public class Payment
	{
		/// <summary>
		/// Calculates a payment amount for a specified loan amount, number of payments, and interest rate
		/// compouned monthly.
		/// </summary>
		/// <param name="loanAmount">The amount of the loan</param>
		/// <param name="numberOfPayments">The total number of payments</param>
		/// <param name="interestRate">The interest rate of the loan being charged per payment period
		/// (in 2 decimal form)</param>
		/// <returns>The pre-tax monthly payment of the loan</returns>
		public static double Calculate(double loanAmount, double numberOfPayments, double interestRate) {
			// Assumes 12 periods per year. For example, 100000 over 360 payments at 6 gives a rate
			// of 0.005 and about 599.55 per payment.
			return Calculate(loanAmount, numberOfPayments, interestRate, 12.0);
		}

		/// <summary>
		/// Calculates a payment amount for a specified loan amount, number of payments, and interest rate
		/// over a given compound period.
		/// </summary>
		/// <param name="loanAmount">The amount of the loan</param>
		/// <param name="numberOfPayments">The total number of payments</param>
		/// <param name="interestRate">The interest rate of the loan being charged per compound period
		/// (in 2 decimal form)</param>
		/// <param name="compoundPeriodsPerYear">The number of compound periods in a year</param>
		/// <returns>The pre-tax monthly payment of the loan</returns>
		public static double Calculate(double loanAmount, double numberOfPayments, double interestRate, double compoundPeriodsPerYear) {
			// interestRate is an annual percentage. 6 over 12 periods gives 0.005 per period.
			double monthlyRate = interestRate / 100.0 / compoundPeriodsPerYear;

			// With no interest the loan is simply split over the payments.
			if (monthlyRate == 0)
				return loanAmount / numberOfPayments;
			return loanAmount * monthlyRate * Math.Pow(1 + monthlyRate, numberOfPayments) / (Math.Pow(1 + monthlyRate, numberOfPayments) - 1);
		}
	}
}
