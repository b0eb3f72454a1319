// Stand-in for the maker's Obtedex.HL7 library (can't be had): HL7 settings per company and the HL7
// prescription interactions per patient, kept in memory; callers fill Settings and Interactions.
using System.Collections.Generic;
using Obtedex.HL7.HL7Encore.DAL.Interface;
using Obtedex.HL7.HL7Encore.DataContainers;

namespace Obtedex.HL7.HL7Encore.DataContainers
{
    public class HL7Settings
    {
        public bool HL7Enabled { get; set; }
        public bool PollForPrescriptions { get; set; }
    }

    public class HL7Interaction
    {
        public int InteractionID { get; set; }
        public int PatientID { get; set; }
        public bool Pending { get; set; }
    }
}

namespace Obtedex.HL7.HL7Encore.DAL.Interface
{
    public interface IHL7DataAccess
    {
        HL7Settings GetHL7Settings(int companyId);
        void DeletePendingPrescriptionInteractions(int patientId);
        void MarkInteractionAsPending(int interactionId);
    }
}

namespace Obtedex.HL7.HL7Encore.DAL
{
    public class HL7DataAccess : IHL7DataAccess
    {
        public Dictionary<int, HL7Settings> Settings { get; } = new Dictionary<int, HL7Settings>();

        public List<HL7Interaction> Interactions { get; } = new List<HL7Interaction>();

        public HL7Settings GetHL7Settings(int companyId)
        {
            HL7Settings settings;
            return Settings.TryGetValue(companyId, out settings) ? settings : new HL7Settings();
        }

        public void DeletePendingPrescriptionInteractions(int patientId)
        {
            Interactions.RemoveAll(interaction => interaction.PatientID == patientId && interaction.Pending);
        }

        public void MarkInteractionAsPending(int interactionId)
        {
            foreach (var interaction in Interactions.FindAll(interaction => interaction.InteractionID == interactionId))
                interaction.Pending = true;
        }
    }
}
