/*
 * Declares a test action and a backup call that returns a bool.
 */
namespace ns_ServerInterface {
    public interface Interface
    {
        void test();
        bool backup();
    }
}
