/*
 * Immutable patient record combining name, identifier, sex, neuter status, species and breed,
 * which must all be non-null, with an optional responsible person and birth date.
 */
using System;

namespace Lanviza.Core
{
    public class Patient
    {
        /// <summary>
        /// A LongString id can be given as a string, but a null string converts into a LongString
        /// with a null Value, which passes the null check.
        /// </summary>
        public Patient(PersonName name, LongString id, PatientSex sex, Species species, Breed breed, PersonName responsiblePersonName, DateTime? birthDate, PatientSexNeutered neutered)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            ID = id ?? throw new ArgumentNullException(nameof(id));
            Sex = sex ?? throw new ArgumentNullException(nameof(sex));
            Neutered = neutered ?? throw new ArgumentNullException(nameof(neutered));
            Species = species ?? throw new ArgumentNullException(nameof(species));
            Breed = breed ?? throw new ArgumentNullException(nameof(breed));
            ResponsiblePersonName = responsiblePersonName;
            BirthDate = birthDate;
        }

        public PersonName Name { get; }

        public LongString ID { get; }

        public PatientSex Sex { get; }

        public PatientSexNeutered Neutered { get; }

        public Species Species { get; }

        public Breed Breed { get; }

        public PersonName ResponsiblePersonName { get; }

        public DateTime? BirthDate { get; }
    }
}
