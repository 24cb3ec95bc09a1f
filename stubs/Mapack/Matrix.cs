// Stand-in for the Mapack matrix library (not served by any package here). It holds only the
// members the project calls (CommandInterface/Commands/PerspectiveJob.cs): Matrix(rows, columns),
// the [row, column] indexer, Determinant and Solve, written from those callers.
using System;

namespace Mapack
{
	/// <summary>
	/// A dense matrix of doubles.
	/// </summary>
	public class Matrix
	{
		private double[,] data;
		private int rows;
		private int columns;

		/// <summary>
		/// Constructs a matrix of the given size filled with zeros.
		/// </summary>
		public Matrix(int rows, int columns)
		{
			this.rows = rows;
			this.columns = columns;
			data = new double[rows, columns];
		}

		public double this[int row, int column]
		{
			get { return data[row, column]; }
			set { data[row, column] = value; }
		}

		/// <summary>
		/// Determinant of a square matrix, by LU decomposition with partial pivoting.
		/// </summary>
		public double Determinant
		{
			get
			{
				if (rows != columns)
					throw new ArgumentException("Matrix must be square.");
				double[,] lu = (double[,])data.Clone();
				int[] pivot;
				int sign;
				Decompose(lu, out pivot, out sign);
				double det = sign;
				for (int i = 0; i < rows; i++)
					det *= lu[i, i];
				return det;
			}
		}

		/// <summary>
		/// Returns X with this * X = rhs, by LU decomposition with partial pivoting.
		/// </summary>
		public Matrix Solve(Matrix rhs)
		{
			if (rows != columns)
				throw new ArgumentException("Matrix must be square.");
			if (rhs.rows != rows)
				throw new ArgumentException("Matrix row dimensions must agree.");
			double[,] lu = (double[,])data.Clone();
			int[] pivot;
			int sign;
			Decompose(lu, out pivot, out sign);
			for (int i = 0; i < rows; i++)
				if (lu[i, i] == 0)
					throw new InvalidOperationException("Matrix is singular.");
			Matrix x = new Matrix(rows, rhs.columns);
			for (int c = 0; c < rhs.columns; c++)
			{
				// forward substitution on the permuted right-hand side (L has a unit diagonal)
				double[] y = new double[rows];
				for (int i = 0; i < rows; i++)
				{
					double s = rhs.data[pivot[i], c];
					for (int k = 0; k < i; k++)
						s -= lu[i, k] * y[k];
					y[i] = s;
				}
				// back substitution with U
				for (int i = rows - 1; i >= 0; i--)
				{
					double s = y[i];
					for (int k = i + 1; k < rows; k++)
						s -= lu[i, k] * x.data[k, c];
					x.data[i, c] = s / lu[i, i];
				}
			}
			return x;
		}

		/// <summary>
		/// In-place LU decomposition (Doolittle, row pivoting); pivot maps rows of LU to rows of
		/// the input, sign is the permutation's sign.
		/// </summary>
		private static void Decompose(double[,] lu, out int[] pivot, out int sign)
		{
			int n = lu.GetLength(0);
			pivot = new int[n];
			for (int i = 0; i < n; i++)
				pivot[i] = i;
			sign = 1;
			for (int j = 0; j < n; j++)
			{
				int p = j;
				for (int i = j + 1; i < n; i++)
					if (Math.Abs(lu[i, j]) > Math.Abs(lu[p, j]))
						p = i;
				if (p != j)
				{
					for (int k = 0; k < n; k++)
					{
						double t = lu[p, k];
						lu[p, k] = lu[j, k];
						lu[j, k] = t;
					}
					int tp = pivot[p];
					pivot[p] = pivot[j];
					pivot[j] = tp;
					sign = -sign;
				}
				if (lu[j, j] == 0)
					continue;
				for (int i = j + 1; i < n; i++)
				{
					lu[i, j] /= lu[j, j];
					for (int k = j + 1; k < n; k++)
						lu[i, k] -= lu[i, j] * lu[j, k];
				}
			}
		}
	}
}
