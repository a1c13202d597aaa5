/*
 * Holds the four standard MD5 initial state words A through D as unsigned constants.
 */
namespace MD5 {
	public enum MD5InitializerConstant: uint { A = 0x67452301u, B = 0xefcdab89u, C = 0x98badcfeu, D = 0x10325476u };
}
