/*
 * Declares a key/value callback delegate and a three-state option value kind.
 */
namespace NDesk.Options {
	public delegate void OptionAction <TKey, TValue> (TKey key, TValue value);

	public enum OptionValueType {
		None,
		Optional,
		Required,
	}
}
