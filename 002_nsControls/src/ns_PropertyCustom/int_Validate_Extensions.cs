/*
 * Clamps an int to an inclusive range, optionally warning through MSG.WARNING; for example
 * 150.min_max(0, 100) warns and returns 100, and the lower bound is checked first.
 */
namespace ns_PropertyCustom {
    public static class int_Validate_Extensions {
        public static int min_max(this int n, int nMin, int nMax, bool bMsg = true) {
            if(n < nMin) {
                if (bMsg)
                    MSG.WARNING("Valoarea minima este " + nMin.ToString());

                return nMin;
            }

            if (n > nMax) {
                if (bMsg)
                    MSG.WARNING("Valoarea maxima este " + nMax.ToString());

                return nMax;
            }

            return n;
        }
    }
}
