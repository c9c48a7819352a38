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
        /// <summary>
        /// The selector's items: the tags already in the cloud (<see cref="MapTags"/>: selected where the iX device still has them,
        /// all disabled), then the iX tags not in the cloud yet, enabled for upload and not selected.
        /// </summary>
        public static IEnumerable<TelemetryItemViewModel> Merge(IEnumerable<CloudTagDto> cloudTags, IEnumerable<CloudTagDto> ixTags)
        {
            // Listed once because the iX tags are read twice, in MapTags and in the filter below.
            var ix = ixTags.ToList();
            // Names match ignoring case under the current culture, the same rule MapTags uses.
            var inCloud = new HashSet<string>(cloudTags.Select(tag => tag.Name), StringComparer.CurrentCultureIgnoreCase);
            return MapTags(ix, cloudTags).Concat(ix.Where(tag => !inCloud.Contains(tag.Name))
                .Select(tag => new TelemetryItemViewModel { Id = tag.Id, Name = tag.Name, IsEnabled = true }));
        }

	    /// <summary>
	    /// One item per tag in cloudTagsToMap. If its name is among cloudTags (case ignored), it is
	    /// selected and takes that tag's Id; otherwise it is disabled. Null arguments throw.
	    /// </summary>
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

		    // ToDictionary throws ArgumentException when two names in cloudTags differ only in
		    // case, and on a null name.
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
				    // In Merge the first argument is the iX list, so a matched item keeps the iX
				    // tag's Id.
				    content.Id = match.Id;
				    content.IsSelected = true;
			    }
			    mapped.Add(content);
		    }

			return mapped;
	    }
    }
}
