namespace PoRoBa
{

    /**
     * short-fixpoint-Struct, that needs only 2 Byte of Memory AND allows fast multiplication and division
     * instead of the normal FPint (4 Byte)
     */
    public struct FPshort
    {
        private short valu;

        /// <summary>
        /// Stored as 201, which reads back as 3.140625.
        /// </summary>
        public static FPshort PI = 3.14159f;

        public FPshort(float sourceValue)
        {
            valu = (short)(sourceValue * 64);
        }

        public FPshort(int sourceValue)
        {
            valu = (short)(sourceValue * 64);
        }

        /**
         * conversion parameterless
         */
        public static explicit operator int(FPshort fp)
        {
            // Integer division truncates toward zero. Example: -1.5 is stored as -96, and -96/64
            // gives -1.
            return fp.valu / 64;
        }

        /**
         * convert int to FPshort struct
         */
        public static implicit operator FPshort(int i)
        {
            FPshort result;
            result.valu = (short)(i * 64);
            return result;
        }


        /**
         * convert float to FPshort struct
         */
        public static implicit operator FPshort(float f)
        {
            FPshort result;
            result.valu = (short)(f * 64);
            return result;
        }


        /**
         * convert double to FPshort struct
         */
        public static implicit operator FPshort(double d)
        {
            FPshort result;
            result.valu = (short)(d * 64);
            return result;
        }

        /**
         * negate a FPshort struct
         */
        public static FPshort operator -(FPshort toNegate)
        {
            FPshort result;
            result.valu = (short)(-toNegate.valu);
            return result;
        }

        /**
         * increment operator by one full step
         */
        public static FPshort operator ++(FPshort toIncrement)
        {
            FPshort result;
            result.valu = (short)(toIncrement.valu + 64);
            return result;
        }

        /**
         * < - operator
         */
        public static bool operator <(FPshort a, FPshort b)
        {
            return a.valu < b.valu;
        }

        /**
         * > operator
         */
        public static bool operator >(FPshort a, FPshort b)
        {
            return a.valu > b.valu;
        }

        /**
         * < - operator for also allowing comparison with int
         */
        public static bool operator <(FPshort a, int b)
        {
            // b*64 is computed as an int, so a large int argument is compared exactly and does not
            // wrap.
            return a.valu < (b * 64);
        }

        /**
         * > operator for also allowing comparison with int
         */
        public static bool operator >(FPshort a, int b)
        {
            return a.valu > (b * 64);
        }

        /**
         * add two FPshort structs
         */
        public static FPshort operator +(FPshort summandA, FPshort summandB)
        {
            FPshort result;
            result.valu = (short)(summandA.valu + summandB.valu);
            return result;
        }

        /**
         * subtract a FPshort from another
         */
        public static FPshort operator -(FPshort from, FPshort amount)
        {
            FPshort result;
            result.valu = (short)(from.valu - amount.valu);
            return result;
        }

        /**
         * multiply two FPshort structs
         */
        public static FPshort operator *(FPshort faktorA, FPshort faktorB)
        {
            int tmpResult;
            // The product of two shorts always fits in an int. Shifting right by 6 removes the
            // extra 64 factor. Example: 2.0 × 1.5 gives 128 × 96 = 12288, and 12288 >> 6 = 192,
            // which is 3.0.
            tmpResult = faktorA.valu * faktorB.valu;
            tmpResult >>= 6;

            FPshort result;
            result.valu = (short)tmpResult;

            return result;
        }

        /**
         * divide a FPshort struct by another
         */
        public static FPshort operator /(FPshort toDivide, FPshort by)
        {
            int tmpResult;
            // Shifting left first keeps 6 fraction bits. Dividing by a zero FPshort throws
            // DivideByZeroException.
            tmpResult = (toDivide.valu << 6) / by.valu;

            FPshort result;
            result.valu = (short)tmpResult;
            return result;
        }

        public static float toFloat(FPshort toConvert)
        {
            float result = toConvert.valu;
            result /= 64;
            return result;
        }

        public static FPshort sin(FPshort radAngle)
        {
            return (FPshort)System.Math.Sin(toFloat(radAngle));
        }


        public static FPshort cos(FPshort radAngle)
        {
            return (FPshort)System.Math.Cos(toFloat(radAngle));
        }

        /**
         * return a printable representation of the given FPshort
         * and supports string concatenaction
         */
        public static string toString(FPshort toConvert)
        {
            return "" + toFloat(toConvert);
        }

        /**
         * return a printable representation of this FPshort
         * just cause it's polite to offer a ToString()...
         */
        public override string ToString()
        {
            return "" + toFloat(this);
        }

    }
}
