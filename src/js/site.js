// The site's own script: the functions that server code registers on its pages.
function ShowChecklistModal() {
    $('#modChecklist').modal('show');
}
