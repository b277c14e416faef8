/*
 * Collects messages tagged with a severity, tells whether any is an error, and joins them into one
 * text block. Entries keep insertion order and are never removed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Autodesk.Consulting.C3D.Barriers.Data
{
    internal class Validations
    {
        private readonly List<Validation> _validations = new List<Validation>();

        public void Add(string message, ErrorLevel level)
        {
            var validation = new Validation { Level = level, Message = message };
            _validations.Add(validation);
        }

        /// <summary>
        /// True once any entry has Error level; false when nothing was added.
        /// </summary>
        public bool HasErrors => _validations.Any(v => v.Level == ErrorLevel.Error);

        public string GetAllMessages()
        {
            var sb = new StringBuilder();
            foreach (var validation in _validations)
            {
                // The enum name becomes the prefix, so Error with message "x" gives "Error: x" on
                // its own line.
                sb.Append(validation.Level.ToString() + ": " + validation.Message);
                sb.AppendLine();
            }
            return sb.ToString();
        }
        private class Validation
        {
            public ErrorLevel Level;
            public string Message;
        }

    }
}
