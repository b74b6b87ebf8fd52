// Temporary: the package stand-ins land here (issue 3).
