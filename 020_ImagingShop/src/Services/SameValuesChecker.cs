/*
 * Tells whether every value on a stack equals the first one popped. An empty stack counts as true,
 * and the stack is always left empty.
 */
using System.Collections;

namespace ImagingShop.Services {
    public sealed class SameValuesChecker {
        public bool Check(Stack values) {
            if (values.Count == 0) return true;
            // Values are compared with object.Equals, so two nulls match.
            object value = values.Pop();
            while (values.Count > 0)
                if (!object.Equals(values.Pop(), value)) {
                    values.Clear();
                    return false;
                }
            values.Clear();
            return true;
        }
    }
}
