/*
 * Wraps a Person as a patient, reading the patient ID from the person's Id on every access.
 */
namespace Encore.DataContainers.People
{
    public class Patient
    {
        public Patient(Person associatedPerson)
        {
            AssociatedPerson = associatedPerson;
        }

        public Person AssociatedPerson { get; private set; }

        public int PatientID
        {
            get { return AssociatedPerson.Id; }
        }
    }
}
