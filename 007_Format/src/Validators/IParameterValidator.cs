using Format.Parameters;

namespace Format.Validators
{
    /// <summary>
    /// Used to perform validations on various parameters
    /// </summary>
    public interface IParameterValidator
    {
        /// <summary>
        /// Validates a parameter against an object - such as a buffer
        /// </summary>
        /// <typeparam name="T">the type of object to validate against</typeparam>
        /// <param name="param">the parameter to validate</param>
        /// <param name="obj">the object to validate against</param>
        /// <returns>whether the parameter is valid</returns>
        bool Validate<T>(IFormatParameter<T> param, T obj);
    }
}
