/*
 * Subclasses SoomlaStore without adding or overriding anything.
 */
using Soomla.Store;

public class SoomlaStoreMock : SoomlaStore {
    public SoomlaStoreMock() {
    }
}
