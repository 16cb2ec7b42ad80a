/*
 * Declares the public class Debug, which has no fields, properties or methods.
 */
namespace TaltaTec.Protocol.SLAP.Imp {

	public class Debug {
	}
}
