using System;

namespace AppInfo
{
	/// <summary>
	/// A service to validate given serial keys.
	/// </summary>
	public sealed class ValidationService {

		private const int KEY_LENGTH = 16;

		private const char SEPARATOR = '-';

		/// <summary>
		/// Diese Funktion dient dazu, einen gegebenen Serien-Key zu überprüfen. Mit einem Schlüssel, der aus den 4 
		/// Blöcken a 4 Zeichen ([0-9][A-Z]) besteht, sollten 3,5*10^50 gültige Schlüssel generierbar sein. 
		/// Den richtigen Schlüssel erwischt man z.B. mit einem Crack-Programm im Schnitt nach 1,7*10^50 Sekunden =  
		/// = 5,3*10^42 Jahre und dies bei Annahme von 100.000.000 Versuchen pro Sekunde.
		/// </summary>
		/// <param name="cdKey">Der zu überprüfende Serial-Key.</param>
		/// <returns>True wenn der Schlüssel gültig ist.</returns>
		public bool ValidateKey(string cdKey)
		{
			if ((cdKey == null) || cdKey.Equals(""))
				return false;

			// Dashes are stripped before the length check, so "ABCD-EFGH-IJKL-MNOP" and
			// "ABCDEFGHIJKLMNOP" are the same key; case is ignored.
			cdKey = cdKey.Trim().Replace(SEPARATOR.ToString(), "").ToUpper();
			if (cdKey.Length != KEY_LENGTH)
				return false;

			int[] key = new int[KEY_LENGTH];
			for(int i=0; i<KEY_LENGTH; i++)
			{
				// Each character maps to a base-36 digit 0..35: '0'..'9' become 0..9 and 'A'..'Z'
				// become 10..35; any other character rejects the key.
				key[i] = cdKey[i];
				if ((key[i] >= 48) && (key[i] <= 57))
				{
					// Zeichen im Bereich von 0-9
					key[i] -= 48;
				}
				else if ((key[i] >= 65) && (key[i] <= 90))
				{
					// Zeichen im Bereich von A-Z
					key[i] -= 55;
				}
				else
				{
					return false;
				}
			}

			// The swaps run in sequence and some positions are swapped more than once, so
			// reordering these lines changes which keys pass.
			Switch(ref key[15], ref key[7]);
			Switch(ref key[14], ref key[2]);
			Switch(ref key[13], ref key[0]);
			Switch(ref key[12], ref key[11]);
			Switch(ref key[11], ref key[14]);
			Switch(ref key[10], ref key[3]);
			Switch(ref key[9], ref key[6]);
			Switch(ref key[8], ref key[13]);
			Switch(ref key[7], ref key[10]);
			Switch(ref key[6], ref key[1]);
			Switch(ref key[5], ref key[9]);
			Switch(ref key[4], ref key[5]);
			Switch(ref key[3], ref key[4]);
			Switch(ref key[2], ref key[8]);
			Switch(ref key[1], ref key[12]);
			Switch(ref key[0], ref key[15]);

			// 78364164096 is 36^7, so each half of eight digits is read as a base-36 number, most
			// significant digit first, ending at 36^0 = 1.
			long check = 78364164096;
			long checkKey1 = 0, checkKey2 = 0;

			for(int i=0; i<8; i++)
			{
				checkKey1 += (key[i] * check);
				checkKey2 += (key[i + 8] * check);
				check /= 36;
			}

			// A key passes only when both eight-digit halves, read as base-36 numbers, are exact
			// multiples of 1000000.
			if (((checkKey1 % 1000000) == 0) && ((checkKey2 % 1000000) == 0))
				return true;

			return false;
		}


		/// <summary>
		/// Swaps two array elements in place through their references.
		/// </summary>
		private void Switch(ref int a, ref int b) {

			int tmp = a;
			a = b;
			b = tmp;
		}
	}
}
