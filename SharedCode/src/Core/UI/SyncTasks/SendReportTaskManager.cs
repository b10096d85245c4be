/*
 * Builds a PDF and a CSV report for one sensor and sends an email with both attached. This happens
 * only after storage permission is granted and the sensor's calculation has been rerun.
 */
using Core.UI.Utility;
using Core.Utility;
using Core.Utility.Services;
using System;
using System.Threading.Tasks;

namespace Core.UI.SyncTasks
{
    public static class SendReportTaskManager
    {
        public static async Task SendSensorReportAsync(DAL.DBModel.Sensor sensor)
        {
            // Without storage permission, nothing is calculated or generated.
            if (!await DevicePermissionManager.CheckStoragePermissions())
                return;

            if (sensor.HumiditiesData.Count > 0)
                sensor.ExecuteCalculation(true);
            else
                sensor.ExecuteCalculation(false);

            var section = sensor?.Section;
            var project = section?.Project;

            // Failures while generating the files or composing the mail are logged and swallowed.
            // The task returns true either way, so the caller never receives an error from here.
            await TaskManager.StartTask(async token =>
            {
                try
                {
                    var pdfFileFullPath = await GTPdfGenerator.GeneratePDFAndGetFilePath(sensor);
                    var csvFileFullPath = await GTCSVGenerator.GenerateCSVAndGetFilePath(sensor);

                    // The name stays empty for an app type not listed, which leaves a blank app
                    // name in the subject.
                    var apllicationName = "";

                    switch (GlobalValues.App)
                    {
                        case AppType.SmartRock:
                            apllicationName = StringService.GetLocalizedString("all_app_name_smartrock");
                            break;

                        case AppType.SmartConcrete:
                            apllicationName = StringService.GetLocalizedString("all_app_name_smartconcrete");
                            break;

                        case AppType.EvraVel:
                            apllicationName = StringService.GetLocalizedString("all_app_name_evravel");
                            break;
                    }

                    // The subject placeholders are filled in order with the app name, sensor name
                    // and project name. When there is no mix, the body shows "-" for both the mix
                    // name and its method.
                    var emailSubject = string.Format(StringService.GetLocalizedString("email_templatesubject_report"), apllicationName, sensor.Name, project.Name);
                    var contentPart1 = string.Format(StringService.GetLocalizedString("email_template_content_part1_sensor_report"), sensor.Name);
                    var contentBody1 = string.Format(StringService.GetLocalizedString("email_template_content_part1_sensor_report_body"), sensor.LastUpdateString, project.LocationAddress, project.Name, section.Name, sensor.Name, sensor.LocalPouringTimeString, sensor.Mix != null ? sensor.Mix.Name : "-", sensor.Mix != null ? sensor.Mix.MethodName : "-");

                    var body = contentPart1 + contentBody1;

                    // The CSV is listed before the PDF in the attachments.
                    Mail.Send(subject: emailSubject, body: body,
                              attachments: new string[] { csvFileFullPath, pdfFileFullPath });
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, nameof(SendSensorReportAsync));
                }

                return true;

            }, StringService.GetLocalizedString("all_report_generating"), 200);
        }
    }
}
