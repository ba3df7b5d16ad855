// The site's own script: the functions that server code registers on its pages.
function ShowChecklistModal() {
    $('#modChecklist').modal('show');
}

// Takes a PNG of the page and saves it as ~/upload/tasks/{name}.png.
function CaptureSnapshot(name) {
    html2canvas(document.body).then(function (canvas) {
        var overlay = canvas.toDataURL('image/png').replace(/^data:image\/png;base64,/, '');
        $.ajax({ type: 'POST', url: '/canvas.aspx/SaveOverlayToFile', data: JSON.stringify({ overlay: overlay, filename: name }),
            contentType: 'application/json; charset=utf-8', dataType: 'json' });
    });
}
