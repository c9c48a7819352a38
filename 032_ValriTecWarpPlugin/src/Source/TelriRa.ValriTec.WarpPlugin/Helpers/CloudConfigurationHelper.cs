namespace TelriRa.ValriTec.WarpPlugin.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Dtos;

    using IoT.TelemetrySelector.ViewModels;

    /// <summary>
    /// Helpers for mapping lists of <see cref="CloudTagDto"/>s to
    /// <see cref="TelemetryItemViewModel"/>s.
    /// </summary>
    internal static class CloudConfigurationHelper
    {
	    public static IEnumerable<TelemetryItemViewModel> MapTags(IEnumerable<CloudTagDto> cloudTags, IEnumerable<CloudTagDto> cloudTagsToMap)
	    {
		    if (cloudTags == null)
		    {
			    throw new ArgumentNullException(nameof(cloudTags));
		    }

		    if (cloudTagsToMap == null)
		    {
			    throw new ArgumentNullException(nameof(cloudTagsToMap));
		    }

		    var mapped = new List<TelemetryItemViewModel>();

		    var cloudTagsDictionary = cloudTags.ToDictionary(c => c.Name, c => c, StringComparer.CurrentCultureIgnoreCase);
		    foreach (var cloudTagToMap in cloudTagsToMap)
		    {
			    var content = new TelemetryItemViewModel { Id = cloudTagToMap.Id, Name = cloudTagToMap.Name };

			    if (!cloudTagsDictionary.TryGetValue(cloudTagToMap.Name, out var match))
			    {
				    // Tag is not present in the workspace, disable it in the viewmodel.
				    content.IsEnabled = false;
			    }
			    else
			    {
				    content.Id = match.Id;
				    content.IsSelected = true;
			    }
			    mapped.Add(content);
		    }

			return mapped;
	    }
    }
}
