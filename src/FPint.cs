namespace PoRoBa
{

    /**
     * struct that offers an efficient Fixpointimplementation (with little Overhead!)
     */
    public struct FPint
    {

        public static FPint PI = (FPint)3.1415927f;
        public static FPint PI_HALF = (FPint)1.5707964f;

        /**
         * the heart of it
         */
        private int valu;

        /**
         * constructors:
         */
        /**
         * float conversion
         */
        public FPint(float sourceValue)
        {
            valu = (int)(sourceValue * 4096);
        }

        /**
         * double conversion
         */
        public FPint(double sourceValue)
        {
            valu = (int)(sourceValue * 4096);
        }

        /**
         * int conversion
         */
        public FPint(int sourceValue)
        {
            // The shift drops high bits without an error once the absolute value is above about
            // 524287.
            valu = sourceValue << 12;
        }

        /**
         * Equals override for GameEngine
         */
        public override bool Equals(object obj)
        {
            if (!(obj is FPint))
            {
                return false;
            }
            else
            {
                return ((FPint)obj).valu == this.valu;
            }
        }

        /**
         * avoids a warning that's not necessary (when having an Equals override)
         */
        public override int GetHashCode()
        {
            // Equals compares valu, but this hash comes from base ValueType, so it is not derived
            // from the == operator above.
            return base.GetHashCode();
        }

        /**
         * explicit cast parameterless
         */
        public static explicit operator int(FPint fp)
        {
            // The arithmetic shift rounds toward negative infinity. Example: -1.5 is stored as
            // -6144, and -6144 >> 12 gives -2, not -1.
            return fp.valu >> 12;
        }

        /**
         * convert int to FPint struct
         */
        public static explicit operator FPint(int i)
        {
            return new FPint(i);
        }

        /**
         * convert float to FPint struct
         */
        public static explicit operator FPint(float f)
        {
            FPint result;
            result.valu = (int)(f * 4096);
            return result;
        }

        /**
         * convert double to FPint struct
         */
        public static explicit operator FPint(double d)
        {
            FPint result;
            result.valu = (int)(d * 4096);
            return result;
        }

        /**
         * negate a FPint struct
         */
        public static FPint operator -(FPint toNegate)
        {
            FPint result;
            result.valu = -toNegate.valu;
            return result;
        }

        /**
         * increment operator by one full step
         */
        public static FPint operator ++(FPint toIncrement)
        {
            FPint result;
            result.valu = toIncrement.valu + 4096;
            return result;
        }

        /**
         * < - operator
         */
        public static bool operator <(FPint a, FPint b)
        {
            return a.valu < b.valu;
        }

        /**
         * > operator
         */
        public static bool operator >(FPint a, FPint b)
        {
            return a.valu > b.valu;
        }

        /**
        * <= - operator for also allowing comparison with int
        */
        public static bool operator <=(FPint a, int b)
        {
            return a.valu <= (b << 12);
        }

        /**
        * >= operator for also allowing comparison with int
        */
        public static bool operator >=(FPint a, int b)
        {
            return a.valu >= (b << 12);
        }

        /**
         * < - operator for also allowing comparison with int
         */
        public static bool operator <(FPint a, int b)
        {
            return a.valu < (b << 12);
        }

        /**
         * > operator for also allowing comparison with int
         */
        public static bool operator >(FPint a, int b)
        {
            return a.valu > (b << 12);
        }

        /**
         * add two FPint structs
         */
        public static FPint operator +(FPint summandA, FPint summandB)
        {
            FPint result;
            result.valu = summandA.valu + summandB.valu;
            return result;
        }

        /**
         * subtract a FPint from another
         */
        public static FPint operator -(FPint from, FPint amount)
        {
            FPint result;
            result.valu = from.valu - amount.valu;
            return result;
        }

        /**
         * multiply two FPint structs
         */
        public static FPint operator *(FPint faktorA, FPint faktorB)
        {
            long tmpResult;
            // Multiplying in long keeps the 24 fraction bits of the product before the shift
            // brings them back to 12. Only the final cast to int can overflow.
            tmpResult = (long)faktorA.valu * faktorB.valu;
            tmpResult >>= 12;

            FPint result;
            result.valu = (int)tmpResult;

            return result;
        }

        /**
        * == operators for object and int
        */
        public static bool operator ==(FPint a, FPint b)
        {
            return a.valu == b.valu;
        }

        public static bool operator ==(FPint a, int b)
        {
            return a.valu == b << 12;
        }

        public static bool operator !=(FPint a, FPint b)
        {
            return !(a.valu == b.valu);
        }

        public static bool operator !=(FPint a, int b)
        {
            return !(a.valu == b << 12);
        }

        /**
         * divide a FPint struct by another
         */
        public static FPint operator /(FPint toDivide, FPint by)
        {
            long tmpResult;
            // Widening to long before the shift keeps the numerator from overflowing. Dividing by
            // zero throws DivideByZeroException.
            tmpResult = ((long)toDivide.valu << 12) / by.valu;

            FPint result;
            result.valu = (int)tmpResult;
            return result;
        }

        /**
         * convert FPint into float
         */
        public static float toFloat(FPint toConvert)
        {
            float result = toConvert.valu;
            result /= 4096;
            return result;
        }

        /**
         * calculate the sinus of an angle given as FPint
         */
        public static FPint sin(FPint radAngle)
        {
            return (FPint)System.Math.Sin(toFloat(radAngle));
        }


        /**
         * calculate the cosinus of a FPint-angle
         */
        public static FPint cos(FPint radAngle)
        {
            return (FPint)System.Math.Cos(toFloat(radAngle));
        }

        /**
         * calculates the arctangent (close to Math.Atan2)
         */
        public static FPint arctan(int y, int x)
        {
            // The new FPint(double) constructor is used, so the result is in radians scaled by
            // 4096.
            return new FPint(System.Math.Atan2(y, x));
        }

        /**
         * calculates the squareroot of the value
         */
        public static FPint sqrt(FPint toRoot)
        {
            // Goes through float, so the precision of large values is limited by float.
            return (FPint)System.Math.Sqrt(toFloat(toRoot));
        }

        /**
         * return a printable representation of the given FPint
         * and supports string concatenaction
         */
        public static string toString(FPint toConvert)
        {
            return "" + toFloat(toConvert);
        }

        /**
         * return a printable representation of this FPint
         * just cause it's polite to offer a ToString()...
         */
        public override string ToString()
        {
            return "" + toFloat(this);
        }



    }
}
