/*
 * Contract for producing health notifications for one company and patient within a download time
 * window, using that patient's settings.
 */
using System.Collections.Generic;
using Encore.DataContainers.Communications;
using Encore.DataContainers.Entity;
using Encore.DataContainers.People;
using System;

namespace Encore.BL.Notifications
{
	public interface IHealthNotifications
	{
		/// <summary>
		/// The method returns void, so the caller-supplied notifications list is its only output
		/// channel.
		/// </summary>
		void GenerateHealthNotifications(int companyId, Patient patient, 
			IEntitySettings patientSettings, DateTime downloadStart, 
			DateTime downloadEnd, List<Notification> notifications);
	}
}
