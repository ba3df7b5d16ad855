// The site's own script: the functions that server code registers on its pages.
function ShowChecklistModal() {
    $('#modChecklist').modal('show');
}

// Draws Google's sign-in button into #googleSignIn; the signed-in profile goes to the sign-in page's GoogleLogin, which answers where to go.
function renderButton() {
    if (!document.getElementById('googleSignIn')) return;
    gapi.signin2.render('googleSignIn', {
        onsuccess: function (googleUser) {
            var profile = googleUser.getBasicProfile();
            fetch('/private/admin/pages/default/admin_signin.aspx/GoogleLogin', {
                method: 'POST',
                headers: { 'Content-Type': 'application/json; charset=utf-8' },
                body: JSON.stringify({ name: profile.getName(), email: profile.getEmail(), profileId: profile.getId(),
                    givenName: profile.getGivenName(), familyName: profile.getFamilyName(), imageURL: profile.getImageUrl() })
            }).then(function (r) { return r.json(); }).then(function (r) {
                if (r.d !== '') window.location = r.d;
            });
        }
    });
}

// Takes a PNG of the page and saves it as ~/upload/tasks/{name}.png.
function CaptureSnapshot(name) {
    html2canvas(document.body).then(function (canvas) {
        var overlay = canvas.toDataURL('image/png').replace(/^data:image\/png;base64,/, '');
        $.ajax({ type: 'POST', url: '/canvas.aspx/SaveOverlayToFile', data: JSON.stringify({ overlay: overlay, filename: name }),
            contentType: 'application/json; charset=utf-8', dataType: 'json' });
    });
}
