/*
 * Reads and writes a settings object as JSON with Newtonsoft and can check its data annotations.
 * Load validates every annotated property and throws ValidationException on the first failure,
 * while Save checks only Required members before overwriting the file.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace OPIBridge
{
    public class SettingsLoader
    {
        public static T Load<T>(string filename, bool validate)
        {
            T value = default(T);

            using (StreamReader file = File.OpenText(filename))
            {
                JsonSerializer serializer = new JsonSerializer();
                // JSON properties missing from the file keep the defaults set by the type's
                // initializers.
                value = (T)serializer.Deserialize(file, typeof(T));
            }

            if (validate)
            {
                Validator.ValidateObject(value, new ValidationContext(value), true);
            }

            return value;
        }

        public static void Save<T>(string filename, bool validate, T settings)
        {
            if (validate)
            {
                Validator.ValidateObject(settings, new ValidationContext(settings));
            }

            using (StreamWriter file = File.CreateText(filename))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(file, settings);
            }
        }
    }
}
